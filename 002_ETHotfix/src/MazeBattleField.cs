/*
 * Runs a maze PvP battle shaped by two buff flags and by collected remains. The flags come from
 * OnConfig's bool[] or from FillData. On entry, after base setup, they scale the player camp's
 * base stats by 130 and the enemy's by 75. Each remains id listed in the player team's "team" data
 * then applies either attributes to all player teams or a behaviour to the castle. OverBattle logs
 * team caches, keyed by each unit's UnitIID, with armor units left out.
 */
using ETModel;

namespace ETHotfix
{
    public class MazeBattleField : PlayerBattleField
    {
        public bool BattleBuff;
        public bool EnemyBuff;
        public override BattleType BattleType => BattleType.Maze;

        public override TeamType TeamType => TeamType.Maze;

        /// <summary>
        /// Waits for the jump whenever a pre-battle result is shown, which is always the case here.
        /// </summary>
        public override bool IsWaitJump => BeforeBattleResult;

        public override bool BeforeBattleResult => true;

        public override bool CloseTacticsSet => true;

        public override bool CantExit => false;

        public override bool AutoPlayerTeam => false;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            FillLogDb.SetBoolean("mbuff", BattleBuff);
            FillLogDb.SetBoolean("ebuff", EnemyBuff);
            if (BattleBuff)
            {
                RefreshCampBasePlus(BattleCamp.Player, 130.Fix64(), 37);
            }
            if (EnemyBuff)
            {
                RefreshCampBasePlus(BattleCamp.Enemy, 75.Fix64(), 37);
            }
            // Remains ids are read from the player team's data; a missing list adds no extra
            // effects.
            var remains = PlayerTeam.Data.QueryData("team").QueryIntList("Remains");
            if (remains != null)
            {
                foreach (var remain in remains)
                {
                    RefreshAttr(remain);
                }
            }
            BattleTime = 180;
        }

        void RefreshAttr(int configId)
        {
            var config = MazeRemainsConfigCategory.Instance.Get(configId);
            if (config == null)
            {
                return;
            }
            // Achieve 1 grants attributes and 2 a castle behaviour; any other value does nothing.
            switch (config.Achieve)
            {
                case 1:
                    RefreshTeamAttr(BattleCamp.Player, config);
                    break;
                case 2:
                    PlayerTeam.Castle.RefreshBehave(config.Behave);
                    break;
            }
        }

        /// <summary>
        /// With value left at its default, each attribute uses its own AttrValue; otherwise every
        /// attribute gets value. Either way the result is multiplied by multiple, so AttrValue 10
        /// with multiple 2 applies 20. An explicit zero value cannot be told apart from the default
        /// and uses the config values.
        /// </summary>
        void RefreshTeamAttr(BattleCamp battleCamp, MazeRemainsConfig config, Fix64 value = default, int multiple = 1)
        {
            var firstRefresh = value == default;
            var teams = GetCampTeams(battleCamp);
            if (teams != null)
            {
                for (int i = 0; i < teams.Count; i++)
                {
                    var team = teams[i];
                    if (team != null)
                    {
                        for (int j = 0; j < config.Attr.Length; j++)
                        {
                            var val = firstRefresh ? config.AttrValue[j] : value;
                            SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, config.Attr[j], val * multiple, 35);
                        }
                    }
                }
            }
        }

        public override void OverBattle()
        {
            // The enemy's end state is logged only on a loss; the player's is always logged.
            if (!IsWin)
            {
                FillLogDb.SetData("eteamcacheEnd", GetTeamCache(isFoe: true));
            }
            FillLogDb.SetData("teamcacheEnd", GetTeamCache(isFoe: false));
            base.OverBattle();
        }

        protected override string GetCacheUnitKey(UnitData unitData)
        {
            // Units are cached under their UnitIID converted to text.
            return SingleComponent<BattleValueComponent>.Instance.Long2Str(unitData.UnitIID);
        }

        protected override DData GetTeamUnitCache(SubUnit unit)
        {
            if (unit == null)
            {
                return null;
            }
            // Armor units return null and get no cache entry.
            if (unit.IsArmor)
            {
                return null;
            }
            return base.GetTeamUnitCache(unit);
        }

        protected override void OnConfig(object args)
        {
            if (args == null)
            {
                return;
            }
            // Needs a bool[] of at least two entries: the player buff, then the enemy buff.
            var param = (bool[])args;
            BattleBuff = param[0];
            EnemyBuff = param[1];
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            BattleBuff = data.QueryBoolean("mbuff");
            EnemyBuff = data.QueryBoolean("ebuff");
        }
    }
}
