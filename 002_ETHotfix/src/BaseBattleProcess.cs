/*
 * Drives a battle's lifecycle under a BattleMgr parent. InitBattle sets up shared battle
 * components. OnCreateBattle registers event names on a new field. AnalyzeFullData rebuilds a
 * field from a recorded battle DData. OnFinishBattle tears the field down. The virtual hooks,
 * including the no-op battle-end checks, are meant to be replaced by subclasses such as the server
 * flow.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战斗过程
    /// </summary>
    public class BaseBattleProcess : Entity
    {
        //是否可回收
        public virtual bool IsPool => true;

        //是否逻辑
        public virtual bool IsLogic => true;

        /// <summary>
        /// Needs a BattleMgr parent; castle data is initialised before the components are added to
        /// the manager.
        /// </summary>
        public virtual void InitBattle()
        {
            var battleMgr = GetParent<BattleMgr>();

            CastleComponent.InitCastleData();
            battleMgr.AddComponent<SpineDataComponent>();
            battleMgr.AddComponent<BattleValueComponent>();
            battleMgr.AddComponent<MapComponent>();
            battleMgr.AddComponent<BehaviourComponent>();
            BehaviourHelper.GetAttrTargets();
        }

        public virtual void OnCreateBattle(BaseBattleField battleField)
        {
            // Each name is added to the new field's MsgManager.ExceptEvent on every battle
            // creation.
            battleField.MsgManager.ExceptEvent.Add("Cure");
            battleField.MsgManager.ExceptEvent.Add("ReleaseElectricSkill");
            battleField.MsgManager.ExceptEvent.Add("BattleOverEvent");
            battleField.MsgManager.ExceptEvent.Add("UnitDie");
            battleField.MsgManager.ExceptEvent.Add("CastleDie");
            battleField.MsgManager.ExceptEvent.Add("BattleUnitCheck");
            battleField.MsgManager.ExceptEvent.Add("BattleUnitHpChangeCheck");
        }

        /// <summary>
        /// The id is read before FinishBattle, and the custom continue step is awaited before
        /// endAction runs and the manager drops the battle.
        /// </summary>
        public virtual async ETTask OnFinishBattle(BaseBattleField battleField, System.Action endAction = null, bool isBalance = true)
        {
            var battleId = battleField.BattleId;
            battleField.FinishBattle();
            await battleField.BattleInfo.DoCustomContinue();
            endAction?.Invoke();
            // With no BattleMgr parent, the battle is not removed from any manager.
            GetParent<BattleMgr>()?.RemoveBattle(battleId);
        }

        public virtual void CreateTeam(BaseBattleField battleField, DData fullDb, bool isEnemy = true)
        {
            // A missing team record creates no team.
            if (fullDb == null) return;
            battleField.CreateTeam(fullDb, isEnemy);
        }

        /// <summary>
        /// The base flow never reports a battle end that is still pending.
        /// </summary>
        public virtual bool IsCheckBattle()
        {
            return false;
        }

        public virtual async ETTask CheckBattleEnd()
        {
        }

        public virtual async ETTask WaitBattleEnd()
        {
        }

        #region 工具
        /// <summary>
        /// Data counts as valid only when it is non-null and has at least 4 entries.
        /// </summary>
        public bool CheckAnalyzeFullData(DData analyzeData, bool showTip = false)
        {
            if (analyzeData == null || analyzeData.Count < 4)
            {
                if (showTip)
                {
                    Log.Error($"传入了错误的战斗数据: {analyzeData}");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for the same invalid input CheckAnalyzeFullData rejects; a seed of 0 means
        /// the record's "seed" is used.
        /// </summary>
        public virtual BaseBattleField AnalyzeFullData(DData analyzeData, long seed = 0, bool isLogic = false, bool showTip = true, Player player = null)
        {
            if (analyzeData == null || analyzeData.Count < 4)
            {
                if (showTip)
                {
                    Log.Error($"传入了空的战斗数据");
                }
                return null;
            }
            var battleMgr = GetParent<BattleMgr>();
            DData data;

            if (seed == 0)
            {
                seed = analyzeData.QueryLong("seed");
            }
            var type = (BattleType)analyzeData.QueryInt("type");
            // Battle type comes from the record's integer "type".
            var battleField = battleMgr.CreateBattle(seed, type, isLogic);
            battleField.BattleInfo.SetAnalyticsBattleId(analyzeData.QueryString("analyticsBattleId"));
            // The "fill" data is applied twice: pre-filled before the teams are built, and filled
            // again at the end.
            battleField.PreFillOtherData(analyzeData.QueryData("fill"));
            battleField.BattleInfo.Player = player;

            //保证玩家在前，敌方在后
            var camp = BattleCamp.Player;
            data = new DData(analyzeData.QueryData("team"));
            // Teams go through battleMgr.BattleProcess, so an override on the manager's current
            // process applies here.
            battleMgr.BattleProcess.CreateTeam(battleField, data, false);

            camp = BattleCamp.Enemy;
            if (!analyzeData.ContainsKey("eteam"))
            {
                // With no "eteam" in the record, the enemy team comes from the field's own team
                // data for the enemy camp.
                data = battleField.GetTeamDb(camp);
            }
            else
            {
                data = analyzeData.QueryData("eteam");
            }
            battleMgr.BattleProcess.CreateTeam(battleField, data);

            battleField.ReadMultiTeamData(analyzeData);

            //战术
            List<bool> list = BattleHelper.GetTacticsList(analyzeData.QueryString("tactics"));
            battleField.BattleInfo.InitTactics(list);

            //操作
            var opt = analyzeData.QueryStringList("opt");
            // Recorded operations from "opt" are given to the battle info.
            battleField.BattleInfo.AnalyzeOperate(opt);
            battleField.FillOtherData(analyzeData.QueryData("fill"));
            return battleField;
        }
        #endregion
    }
}
