
/*
 * Racing-tower variant of the player battle, keyed by a race and a level: entry may give the
 * player camp an attack bonus for that race, sets BattleTime and logs race and level, which
 * FillData reads back.
 */
namespace ETHotfix
{
    public class RaceTowerBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.RaceTower;

        public override ETModel.TeamType TeamType => ETModel.TeamType.RacingTower;

        public override bool BeforeBattleResult {
            get {
                // True only from level 11 up.
                return BattleInfo.Level > 10;
            }
        }

        public override bool PreJumpBeforeFight => true;

        public int Race { get; private set; }

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            switch (Race)
            {
                // Only these six races give the player camp a value of 20 on the stat named after
                // the race plus AtkPercent; any other race, including 0, gets nothing.
                case (int)(UnitRace.Goblin):
                case (int)(UnitRace.Murloc):
                case (int)(UnitRace.Spider):
                case (int)(UnitRace.FireScorpion):
                case (int)(UnitRace.Angel):
                case (int)(UnitRace.Undead):
                    RefreshCampAttr(BattleCamp.Player, ((UnitRace)Race).ToString() + "AtkPercent", 20, (long)EffectType.RyePVPBuff);
                    break;
            }
            BattleTime = 180;
            FillLogDb.SetInt("race", Race);
            FillLogDb.SetInt("level", BattleInfo.Level);
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                // A null argument leaves Race unchanged.
                Race = (int)args;
            }
        }

        public override void FillData(ETModel.DData data)
        {
            Race = data.QueryInt("race", 0);
            BattleInfo.Level = data.QueryInt("level", 0);
        }
    }
}
