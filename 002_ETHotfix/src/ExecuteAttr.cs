namespace ETHotfix
{
    /// <summary>
    /// Applies one global attribute entry to a battle's data (the GA_ methods of BattleDataSystem).
    /// </summary>
    public delegate void ExecuteAttr(BattleData data, AttribCfg cfg);
}
