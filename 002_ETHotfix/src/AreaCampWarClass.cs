namespace ETHotfix
{
    /// <summary>
    /// The camp war's item classes: honor, the two action tokens the area server takes, and the
    /// quick march. The ids are guessed (no item table here names them).
    /// </summary>
    public enum AreaCampWarClass
    {
        Honor = 81001,
        ActionTokenNormal = 81002,
        ActionTokenMagic = 81003,
        QuickMarch = 81004,
    }
}
