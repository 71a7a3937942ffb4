/*
 * A display battle that sets up its level and first wave without the base entry steps, then
 * preloads without acting on the result.
 */
using ETModel;

namespace ETHotfix
{
    public class DisplayBattleField : NormalBattleField
    {
        public override BattleType  BattleType    => BattleType.Display;
        public override ETModel.TeamType  TeamType      => ETModel.TeamType.PVE1;
        
        protected override void OnAwake()
        {
            base.OnAwake();
        }
        
        protected override void OnEnterBattle()
        {
            // The level comes straight from BattleInfo's chapter and level; the base OnEnterBattle
            // is not run.
            LevelConfig = LevelHelper.Instance.GetLevel(BattleInfo.Chapter, BattleInfo.Level);

            Progress = Fix64.zero;
            CurWave = 1;
            SetSpecialAttr();

            AfterTeamReady();
        }

        protected override void OnLoad()
        {
            LoadLevel().Coroutine();
        }

        private async ETVoid LoadLevel()
        {
            // Move entry is off when BattleInfo.Other has the "NoMove" flag.
            bool isMoveEnter = IsMoveEnter && !BattleInfo.Other.QueryBoolean("NoMove");
            bool isLoadEnd = await BattleInfo.PreloadBattle(isMoveEnter);
        }
    }
}
