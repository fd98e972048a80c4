using UnityEngine;

/// <summary>
/// Debug effect on the game camera: draws the scene in blocks of pixelSize screen pixels while
/// pixelate is on. Rendering is done by the engine; this holds the switch and the block size.
/// </summary>
public class PixelateEffect : MonoBehaviour
{
    public bool pixelate = false;
    public int pixelSize = 4;

    private const int MIN_PIXEL_SIZE = 1;
    private const int MAX_PIXEL_SIZE = 32;

    public int GetPixelSize()
    {
        return pixelSize;
    }

    public bool GetPixelate()
    {
        return pixelate;
    }

    public void TogglePixelate()
    {
        pixelate = !pixelate;
    }

    public void DecressPixelsSize()
    {
        pixelSize = Mathf.Max(MIN_PIXEL_SIZE, pixelSize - 1);
    }

    public void IncressPixelsSize()
    {
        pixelSize = Mathf.Min(MAX_PIXEL_SIZE, pixelSize + 1);
    }
}
