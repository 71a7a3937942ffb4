namespace ETModel
{
    /// <summary>
    /// A number kind a value in a DData may come as, beside int, long, double, float and Fix64
    /// (HeroDrillPresentationRules accepts it as a number). Nothing here makes one: the code only
    /// tests values for it.
    /// </summary>
    public struct Float
    {
    }
}
