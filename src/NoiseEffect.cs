/*
 * Animates a RawImage as flickering noise by jumping it to a random look every frame. Update
 * shifts the UV window to a random offset, then picks one of eight mirror-and-rotation
 * combinations.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoiseEffect : MonoBehaviour {

  
    private RawImage _rawImage;
    private Vector3 _v3BaseScale = Vector3.zero;
	// Use this for initialization
	void Start () {
        // The starting scale is kept so mirroring always flips from the original rather than
        // compounding.
        _v3BaseScale = this.gameObject.transform.localScale;
        _rawImage = GetComponent<RawImage>();

    }

    // Update is called once per frame
    void Update () {
        // Width and height stay 1, so the whole texture is shown, offset by up to one texture size
        // on each axis.
        _rawImage.uvRect = new Rect(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), 1, 1);

        // Range with int arguments excludes the upper bound, so randomX is 0 to 7. Its parity
        // picks the mirroring and each pair picks a quarter turn; for example, 5 gives a mirrored
        // 180-degree rotation.
        int randomX = Random.Range(0, 8);

        if (randomX % 2 == 0)
        {
            this.gameObject.transform.localScale = _v3BaseScale;
        }
        else
        {
            this.gameObject.transform.localScale = new Vector3(-_v3BaseScale.x, _v3BaseScale.y, _v3BaseScale.z);
        }

        switch(randomX)
        {
            case 0:
            case 1:
                this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                break;
            case 2:
            case 3:
                this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
                break;
            case 4:
            case 5:
                this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
                break;
            case 6:
            case 7:
                this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 270.0f);
                break;
        }

    }
}
