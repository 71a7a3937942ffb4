namespace ETHotfix
{
    /// <summary>
    /// Item ids of rewards named by what they are (Role.GiveBonus).
    /// </summary>
    public enum AwardType
    {
        // The engram core, 1465 as CMD_ENGRAMFORGE_DEC gives it for a chip's DecNum.
        EngramForgeCore = 1465,
    }
}
