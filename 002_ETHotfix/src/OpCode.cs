namespace ETHotfix
{
    /// <summary>
    /// Message and inner command ids by name.
    /// </summary>
    public static class OpCode
    {
        public const ushort ADMIN_OPER = IMSGID.CMD_M2A_ADMIN_OPER;
    }
}
