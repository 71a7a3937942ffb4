namespace ETHotfix
{
    /// <summary>
    /// Where a bonus or a cost comes from, for the role's item log (the logFrom of GiveBonus, CostItem, UseDiamond).
    /// </summary>
    public static class RoleBonusLogConsts
    {
        // The text the battle table gives this play (BattleHelper: BattleType.CastleTrainCamp).
        public const string CastleTrainCamp = "城堡训练营";
    }
}
