using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 神之陨落阵容组: the role's god fall teams by their number (core teams 1 and 2, team 1's
    /// support and its two reserves). Guessed from the callers: the five teams are the five
    /// AreaGodFall team types the area service loads for a member, in that order.
    /// </summary>
    public enum TeamGroupType
    {
        GodFallTeamGroup1 = (int)TeamType.AreaGodFall1,
        GodFallTeamGroup2 = (int)TeamType.AreaGodFall2,
        GodFallTeamGroup1Sup = (int)TeamType.AreaGodFall3,
        GodFallTeamGroup1Rel1 = (int)TeamType.AreaGodFall4,
        GodFallTeamGroup1Rel2 = (int)TeamType.AreaGodFall5,
    }
}
