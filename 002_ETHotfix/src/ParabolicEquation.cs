namespace ETHotfix
{
    /// <summary>
    /// The parabola y = B - (x + A)^2, as PosUtil.GetEquation fits it through two points.
    /// </summary>
    public struct ParabolicEquation
    {
        public float A;
        public float B;

        public ParabolicEquation(float a, float b)
        {
            A = a;
            B = b;
        }
    }
}
