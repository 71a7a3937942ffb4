namespace ETHotfix
{
    /// <summary>
    /// Int codes 1 to 3 for post operations: transfer leader, appoint deputy, demote member.
    /// </summary>
    public static class CampWarPostOper
    {
        //阵营长：移交
        public const int TransferLeader = 1;
        //阵营长：任命阵营副长
        public const int AppointDeputy = 2;
        //阵营负责人（阵营长/阵营副长）：降级
        public const int DemoteMember = 3;
    }
}
