namespace ETModel
{
    /// <summary>
    /// 秘境宝箱子类型 (SecretMapConfig.SubType of a Case event). The numbers are guessed.
    /// </summary>
    public enum SecretMapCaseType
    {
        Mat = 1,
        MultiMat = 2,
    }
}
