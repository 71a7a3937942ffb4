/*
 * A damage test battle that always counts as a win and lasts 120 seconds. FillData may override
 * chapter and level. LoadLevel reads the test config keyed by level, spawns config.Count copies of
 * its boss in a staggered line, fixes each copy's HP and hooks OnDamage. OnDamage re-applies the
 * fixed HP after each hit on a unit with the config's boss id.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class DpsTestBattleField : BaseBattleField
    {
        public override BattleType BattleType => BattleType.DpsTest;
        public override ETModel.TeamType TeamType => ETModel.TeamType.PVE1;
        public override bool CloseTacticsSet => true;
        public override bool AlwaysWin => true;
        public override bool IsRealPvp => true;
        
        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            Boss = null;
        }

        protected override void OnEnterBattle()
        {
            BattleTime = 120;
            
            FillLogDb.SetInt("cpt", BattleInfo.Chapter);
            FillLogDb.SetInt("lv", BattleInfo.Level);

            base.OnEnterBattle();
        }

        public override void FillData(DData data)
        {
            int chapter = data.QueryInt("cpt",0);
            int level = data.QueryInt("lv",0);
            
            // Zero or missing values keep the chapter and level already in BattleInfo.
            if(chapter != 0)
                BattleInfo.Chapter = chapter;
            if(level != 0)
                BattleInfo.Level = level;
        }

        protected override void OnLoad()
        {
            LoadLevel().Coroutine();
        }

        private async ETVoid LoadLevel()
        {
            try
            {
                HeroBattleTestDpsConfig config = HeroBattleTestDpsConfigCategory.Instance.Get(BattleInfo.Level);
                // Chapter is replaced by the boss id from the test config.
                BattleInfo.Chapter = config.BossId;
                SetEnemyMaxHp(config.MaxHp);
                
                int level = config.Level;
                
                // A count of 0 spawns no boss but still preloads.
                for (int i = 0; i < config.Count; i++)
                {
                    UnitConfig bossConfig = UnitConfigCategory.Instance.Get(config.BossId);
                    var        unitData   = BattleUnit.CreateEnemyUnitData(bossConfig.Id, level);
                    // Each copy gets the full enemy max HP from the config.
                    unitData.BattleData.SetSpecialAttr(MyPropType.Hp, (Fix64) (int) GetEnemyMaxHp(), false);

                    int     maxRow     = MapComponent.Instance.GetMaxRow(unitData.Site);
                    int     row        = maxRow / 2;
                    SubUnit subBoss    = BattleUnit.LoadEnemy(row, unitData);
                    subBoss.LifeComponent.FixHp(config.FixHp);
                    Fix3     position   = subBoss.Position;
                    Fix64    offset     = BattleUnit.Castle.FullBodyWidth;
                    offset    += subBoss.UnitData.AtkArea;
                    // Each copy stands 0.5 further left than the one before; for example, i = 2 is
                    // 1.0 left of the first.
                    position.x = BattleUnit.Castle.Position.x + offset - i*0.5;
                    subBoss.Position       = position;
                    subBoss.RefreshPos();
                    subBoss.OnDamageAction += OnDamage;
                    
                    MsgManager.Publish("MonsterAppear", bossConfig.Id, level);
                }

                bool isLoadEnd = await BattleInfo.PreloadBattle();
                if (!isLoadEnd)
                    return;

                RefreshLoadState();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void OnDamage(SubUnit unit)
        {
            var config = HeroBattleTestDpsConfigCategory.Instance.Get(BattleInfo.Level);
            // Damaged units with any other id are ignored.
            if(unit.UnitId != config.BossId)
                return;
            
            var unitLife    = unit.LifeComponent;
            // Re-fixes HP after every hit, then refreshes the team's HP.
            unitLife.FixHp(config.FixHp);
            BattleField.RefreshTeamHp(unit.TeamData);
        }
    }
}
