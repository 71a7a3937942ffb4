/*
 * Trial tower battle that carries three wave counters into the battle log. FillData reads them, or
 * SetInherit sets them directly. FillData also sets the chapter from the level type and the level
 * from "lv". Loading waits on a preload and then refreshes the load state.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class TrialTowerSingleBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.TrialTowerSingle;
        public override TeamType TeamType => TeamType.TrialTowerSingle;
        public int PvpEnmeyWave;
        public int PvpMyMaxWave;
        public int PvpMyWave;
        protected override void OnAwake()
        {
            base.OnAwake();
        }
        
        protected override void OnEnterBattle()
        {
            FillLogDb.SetInt("lv", BattleInfo.Level);
            FillLogDb.SetInt("PvpEnmeyWave", PvpEnmeyWave);
            FillLogDb.SetInt("PvpMyMaxWave", PvpMyMaxWave);
            FillLogDb.SetInt("PvpMyWave", PvpMyWave);

            base.OnEnterBattle();
            BattleTime = 180;
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            // The chapter is the numeric LevelType, so subclasses that override BattleType get the
            // TrialTowerAll chapter.
            BattleInfo.Chapter = (int) GetLevelType();
            BattleInfo.Level = data.QueryInt("lv");
            PvpEnmeyWave = data.QueryInt("PvpEnmeyWave");
            PvpMyMaxWave = data.QueryInt("PvpMyMaxWave");
            PvpMyWave = data.QueryInt("PvpMyWave");
        }

        /// <summary>
        /// Only the TrialTowerSingle battle type maps to its own level type; every other battle
        /// type, including the all-tower subclass, maps to TrialTowerAll.
        /// </summary>
        public LevelType GetLevelType()
        {
            if(BattleType == ETHotfix.BattleType.TrialTowerSingle)
            {
                return LevelType.TrialTowerSingle;
            }
            return LevelType.TrialTowerAll;
        }

        /// <summary>
        /// Sets the same three wave counters that FillData reads; OnEnterBattle logs whichever
        /// values are present at entry.
        /// </summary>
        public void SetInherit(int enemyWave,int myMaxWave,int myWave)
        {
            PvpEnmeyWave = enemyWave;
            PvpMyMaxWave = myMaxWave;
            PvpMyWave = myWave;
        }
        
        protected override void OnLoad()
        {
            LoadLevel().Coroutine();
        }

        private async ETTask LoadLevel()
        {
            // If preloading fails, RefreshLoadState is never called for this battle.
            bool result = await BattleInfo.PreloadBattle(true);
            if (!result)
            {
                return;
            }
            RefreshLoadState();
        }
        public override void OnStartBattle()
        {
            base.OnStartBattle();
        }
    }
}
