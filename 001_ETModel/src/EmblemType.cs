namespace ETModel
{
    /// <summary>
    /// 纹章类型: the EmblemType column of the emblem config. The numbers are a guess, in order.
    /// </summary>
    public enum EmblemType
    {
        wz = 0, // 纹章
        sh = 1, // 圣痕
        HolyEmblem = sh, // 圣痕, the name the team equipment swap uses
    }
}
