/*
 * Tower battle that logs its level at entry, runs for 180 seconds, and places every battle under
 * chapter 50000 with the level read from the "lv" entry.
 */
using ETModel;

namespace ETHotfix
{
    public class TowerBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.Tower;
        public override TeamType TeamType => TeamType.Tower;
        protected override void OnAwake()
        {
            base.OnAwake();
        }
        
        protected override void OnEnterBattle()
        {
            // The level goes into the log data before base.OnEnterBattle runs.
            FillLogDb.SetInt("lv", BattleInfo.Level);
            
            base.OnEnterBattle();
            BattleTime = 180;
        }
        public override void FillData(DData data)
        {
            base.FillData(data);
            // The chapter is fixed rather than read from data, and this overrides whatever
            // base.FillData set.
            BattleInfo.Chapter = 50000;
            BattleInfo.Level = data.QueryInt("lv");
        }
    }
}
