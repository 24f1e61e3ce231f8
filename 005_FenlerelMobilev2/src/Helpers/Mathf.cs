namespace Fenlerel.Mobile.v2.Helpers
{
    public static class Mathf
    {
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;

        public static float Lerp(float a, float b, float t) => a + (b - a) * t;

        /// <summary>
        /// Where v lies between a and b, as a fraction (0 at a, 1 at b); 0 when a equals b.
        /// </summary>
        public static float InverseLerp(float a, float b, float v) => a == b ? 0f : (v - a) / (b - a);
    }
}
