/*
 * Runs a mine battle against a boss team identified by LodeId and LodeLevel. Both come either from
 * OnConfig's int[] (id, then level) or from FillData, and both are logged on entry along with a
 * BattleTime of 180.
 */
using ETModel;

namespace ETHotfix
{
    public class LodeBattleField : NormalBattleField
    {
        public int LodeId;

        public int LodeLevel;

        public override BattleType BattleType => BattleType.Lode;

        public override TeamType TeamType => TeamType.Boss;

        /// <summary>
        /// The result is shown before battle only once the player has unlocked FunctionEnum121; a
        /// missing BattleInfo or player counts as locked.
        /// </summary>
        public override bool BeforeBattleResult => BattleInfo?.Player?.IsUnlock(GameFunctionEnum.FunctionEnum121) ?? false;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            BattleTime = 180;
            FillLogDb.SetInt("lid", LodeId);
            FillLogDb.SetInt("llv", LodeLevel);
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            // Chapter is forced to 70000 after the base fill, overriding any value the base set.
            BattleInfo.Chapter = 70000;
            LodeId = data.QueryInt("lid");
            LodeLevel = data.QueryInt("llv");
        }

        protected override void OnConfig(object args)
        {
            if(args != null)
            {
                var param = (int[])args;
                LodeId = param[0];
                LodeLevel = param[1];
            }
        }
    }
}
