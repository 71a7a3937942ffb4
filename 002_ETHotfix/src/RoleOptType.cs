namespace ETHotfix
{
    /// <summary>
    /// The role's operations that count toward its daily tasks (Role.AddDailyTaskProg by id).
    /// </summary>
    public enum RoleOptType
    {
        /// <summary>
        /// 骰子地图走一步 (the id is a guess: no daily task table in any file names it)
        /// </summary>
        DiceMapStep = 40,
    }
}
