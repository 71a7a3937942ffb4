/*
 * A PvE adventure battle whose level and node choose the enemy level from adventure data config.
 * They come from OnConfig as a two-entry int array or from FillData under "dLv" and "dNode", and
 * they are logged on entry.
 */
using ETModel;

namespace ETHotfix
{
    public class DiamondAdvBattleField : NormalBattleField
    {
        public override BattleType  BattleType    => BattleType.DiamondAdv;
        public override ETModel.TeamType  TeamType      => ETModel.TeamType.PVE1;
        public override bool IsMoveEnter    => false;
        /// <summary>
        /// False when BattleInfo or its Player is null.
        /// </summary>
        public override bool BeforeBattleResult => BattleInfo?.Player?.IsUnlock(123) ?? false;

        public int  Level { get; private set; }
        public int  Node  { get; private set; }

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            DiamondAdventureDataConfig dataConfig = DiamondAdventureDataConfigCategory.Instance.GetConfig(Level, Node);
            // Set before the base entry steps, so the enemy level is in place when the base setup
            // runs.
            ExtMonsterLv = dataConfig.EnmyLevel;    //实际打怪lv

            base.OnEnterBattle();

            // The 180-second limit is set after the base call.
            BattleTime = 180;

            FillLogDb.SetInt("dLv", Level);
            FillLogDb.SetInt("dNode", Node);
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            Level = data.QueryInt("dLv", 0);
            Node = data.QueryInt("dNode", 0);
        }

        public override void OverBattle()
        {
            base.OverBattle();
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                int[] vs = (int[]) args;
                Level = vs[0];
                Node  = vs[1];
            }
        }
    }
}
