namespace ETModel
{
    /// <summary>
    /// 秘境采集子类型 (SecretMapConfig.SubType of a Collection event). 1 artifacts and 2 units as
    /// SecretMapAssignEns's list holds them (ClearAssignList); Mat and Res are guessed.
    /// </summary>
    public enum SecretMapAssignType
    {
        Artifact = 1,
        Unit = 2,
        Mat = 3,
        Res = 4,
    }
}
