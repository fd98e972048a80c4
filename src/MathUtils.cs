using UnityEngine;

/// <summary>
/// Math helpers: random ranges, easing curves and camera lengths. Its nested classes are reachable
/// as MathUtils.X, or as X under `using static MathUtils;`.
/// </summary>
public static class MathUtils
{
    public static class Random
    {
        /// <summary>
        /// A whole number from min to max, both included; max at or below min gives min.
        /// </summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return UnityEngine.Random.Range(min, max + 1);
        }

        /// <summary>
        /// A number from min to max, both included; max at or below min gives min.
        /// </summary>
        public static float Range(float min, float max)
        {
            if (max <= min)
            {
                return min;
            }
            return UnityEngine.Random.Range(min, max);
        }
    }

    /// <summary>
    /// Easing curves over a progress t clamped to 0..1; each gives 0 at 0 and 1 at 1.
    /// </summary>
    public static class Progress
    {
        public static float Linear(float t)
        {
            return Mathf.Clamp01(t);
        }

        public static float Accelerated(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t;
        }

        public static float Slowdown(float t)
        {
            t = Mathf.Clamp01(t);
            return 1f - (1f - t) * (1f - t);
        }

        public static float AcceleratedSlowdown(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * (3f - 2f * t);
        }
    }

    public static class CameraUtils
    {
        /// <summary>
        /// A screen vector in pixels as world units of the camera's current zoom, without the
        /// camera's position: differences of two results are world distances.
        /// </summary>
        public static Vector3 ScreenToWorldLength(Vector2 screenVector, BaseCamera camera)
        {
            float pixelHeight = camera.GetPixelHeight();
            if (pixelHeight <= 0f)
            {
                return Vector3.zero;
            }

            float worldUnitsPerPixel = 2f * camera.GetCurrentOrthoSize() / pixelHeight;
            return new Vector3(screenVector.x * worldUnitsPerPixel, screenVector.y * worldUnitsPerPixel, 0f);
        }
    }

    /// <summary>
    /// -1 for a negative value, otherwise 1 (zero counts as positive).
    /// </summary>
    public static float GetSignOfValue(float value)
    {
        return value < 0f ? -1f : 1f;
    }
}
