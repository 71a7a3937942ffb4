/*
 * Runs a mine boss battle keyed by a single ConfigId from OnConfig or FillData. The id is logged
 * on entry and BattleTime is set to 180.
 */
using ETModel;

namespace ETHotfix
{
    public class LodeBossBattleField : NormalBattleField
    {
        public int ConfigId;

        public override BattleType BattleType => BattleType.LodeBoss;

        public override TeamType TeamType => TeamType.Boss;

        public override bool BeforeBattleResult => BattleInfo?.Player?.IsUnlock(GameFunctionEnum.FunctionEnum121) ?? false;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            BattleTime = 180;
            FillLogDb.SetInt("cid", ConfigId);
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            // Chapter is forced to 90000 after the base fill.
            BattleInfo.Chapter = 90000;
            ConfigId = data.QueryInt("cid");
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                // Only the first entry of the int[] is used.
                var param = (int[])args;
                ConfigId = param[0];
            }
        }
    }
}
