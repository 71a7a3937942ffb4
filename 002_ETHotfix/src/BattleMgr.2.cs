/*
 * Keeps the live battle fields keyed by ids from an id generator, creates them through
 * BaseBattleField.Create and passes each to a battle process, and sweeps them for timeouts. Awake
 * must run before any other instance member, as it builds the collections, the generator and the
 * process. CreateBattle puts an id in both m_Battles and m_BattleIds; Update drops ids from the
 * list, while RemoveBattle and RemoveBattleId drop the dictionary entry and release the id.
 * TempBattle is static, built lazily and held outside these collections.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class BattleMgr : SingleEntity<BattleMgr>
    {
        public const long Version = 16;
        public const long SubVersion = 100;
        /// <summary>
        /// Packs both numbers into one: 16 * 10000 + 100 gives 160100, used as the version in the
        /// battle count log.
        /// </summary>
        public static long FVersion => Version * 10000 + SubVersion;

        /// <summary>
        /// Owns the battles: DoDispose disposes every one still held here.
        /// </summary>
        private Dictionary<long, BaseBattleField> m_Battles;
        /// <summary>
        /// Creation-order ids scanned by Update; an id leaves this list only in Update, on timeout
        /// or once it is missing from m_Battles.
        /// </summary>
        private List<long> m_BattleIds;

        /// <summary>
        /// One battle id per type; the id may outlive its battle, and then GetBattle(BattleType)
        /// returns null.
        /// </summary>
        private Dictionary<BattleType, long> m_Type2Battles;

        private Action m_UpdateAction;

        public BaseBattleProcess BattleProcess { get; private set; }
        public BaseBattleProcess LogicBattleProcess { get; private set; }
        public IDGeneraterComponent IDGenerater { get; private set; }

        private int m_UpdateTime;

        /// <summary>
        /// Highest count already logged by CreateBattle.
        /// </summary>
        private static int s_MaxCount;

        private static BaseBattleField s_TempBattle;
        public static BaseBattleField TempBattle
        {
            get
            {
                if (s_TempBattle == null)
                {
                    // A logic battle, as the server's are, so that it has the BattleInfo SetBattleInfo fills.
                    s_TempBattle = BaseBattleField.Create(isLogic: true);
                    s_TempBattle.SetBattleInfo(1, 1);
                }

                return s_TempBattle;
            }
        }

        /// <summary>
        /// The field is cleared before disposing, so IsTempBattle is false for the old instance and
        /// the next TempBattle access builds a new one.
        /// </summary>
        public static void ResetTempBattle()
        {
            var temp = s_TempBattle;
            s_TempBattle = null;
            temp?.Dispose();
        }
        
        public static bool IsTempBattle(BaseBattleField battle)
        {
            return s_TempBattle != null && s_TempBattle == battle;
        }

        /// <summary>
        /// Both process properties end up pointing at one ServerBattleProcess, and InitBattle runs
        /// once on it.
        /// </summary>
        public void Awake()
        {
            m_Battles = new Dictionary<long, BaseBattleField>();
            m_BattleIds = new List<long>();
            m_Type2Battles = new Dictionary<BattleType, long>();

            IDGenerater = new IDGeneraterComponent();
            IDGenerater.Retain(1);

            LogicBattleProcess = AddComponent<ServerBattleProcess>();
            
            m_UpdateTime = 0;

            BattleProcess = LogicBattleProcess;

            BattleProcess.InitBattle();
        }

        protected override void DoDispose()
        {
            // Keys are copied first, since removing from m_Battles while enumerating its Keys
            // would throw. Ids are not released here; the generator is disposed instead.
            var battleKeys = new List<long>(m_Battles.Keys);
            for (var i = 0; i < battleKeys.Count; i++)
            {
                m_Battles[battleKeys[i]].Dispose();
                m_Battles.Remove(battleKeys[i]);
            }

            m_Type2Battles = null;
            m_BattleIds = null;
            m_Battles = null;
            BattleProcess = null;
            LogicBattleProcess = null;
            IDGenerater.Dispose();
            IDGenerater = null;
            m_UpdateAction = null;

            base.DoDispose();
        }

        /// <summary>
        /// m_UpdateAction runs on every call; the sweep runs only when at least 5 units of game
        /// time have passed. It walks backwards so RemoveAt never shifts unvisited ids. Example:
        /// created at 1000, now 1301, t = 301 &gt; 300, so the battle is logged, marked IsTimeOut
        /// and its id dropped; it stays in m_Battles.
        /// </summary>
        public void Update()
        {
            m_UpdateAction?.Invoke();
            
            var now = DateMgr.Game.Now;
            if (now - m_UpdateTime < 5)
            {
                return;
            }

            m_UpdateTime = now;
            for (var i = m_BattleIds.Count - 1; i >= 0 ; i--)
            {
                var id = m_BattleIds[i];
                try
                {
                    if (!m_Battles.TryGetValue(id, out var battle))
                    {
                        m_BattleIds.RemoveAt(i);
                        continue;
                    }

                    var createTime = battle.CreateTime;
                    // A CreateTime of zero or less means the battle is never timed out.
                    if (createTime <= 0)
                    {
                        continue;
                    }

                    var t = now - createTime;
                    if (t > 300 && battle.BattleInfo != null && !battle.BattleInfo.IsTimeOut)
                    {
                        //过期判断
                        Log.Error($"战斗超时: 经过{t}秒  {battle.BattleType}: {battle.BattleInfo.ExportAnalyzeLog()}");
                        if (battle.BattleInfo != null)
                        {
                            battle.BattleInfo.IsTimeOut = true;
                        }
                        m_BattleIds.RemoveAt(i);
                    }
                }
                catch (Exception e)
                {
                    // A failure for one battle is logged and the sweep goes on with the next id.
                    Log.Error($"超时刷新错误：{e}");
                }
            }
        }

        public BaseBattleField GetBattle(BattleType battleType)
        {
            if (m_Type2Battles != null && m_Type2Battles.ContainsKey(battleType))
            {
                return GetBattle(m_Type2Battles[battleType]);
            }

            return null;
        }

        public BaseBattleField GetBattle(long battleId)
        {
            if (m_Battles != null && m_Battles.ContainsKey(battleId))
            {
                return m_Battles[battleId];
            }

            return null;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, and null after dispose.
        /// </summary>
        public Dictionary<long, BaseBattleField> GetAll()
        {
            return m_Battles;
        }

        public int GetBattleCount()
        {
            return m_Battles?.Count ?? 0;
        }

        /// <summary>
        /// Returns null when creation fails or the field is not a T.
        /// </summary>
        public T CreateBattle<T>(long seed, object args = null) where T : BaseBattleField
        {
            return CreateBattle(seed, BattleProcess.IsLogic, typeof(T), args) as T;
        }

        public BaseBattleField CreateBattle(long seed, BattleType battleType, bool isLogic, object args = null)
        {
            // BattleType X names the type ETHotfix.XBattleField; if Type.GetType finds none, null
            // is passed on to Create.
            return CreateBattle(seed, isLogic, Type.GetType($"ETHotfix.{battleType}BattleField"), args);
        }

        const int BattlePoolSize = 1024 * 4;
        
        BaseBattleField CreateBattle(long seed, bool isLogic, Type type, object args = null)
        {
            // Raises the pool size to at least 4096; a larger size is left as is.
            if (Pools.PoolSize < BattlePoolSize)
            {
                Pools.PoolSize = BattlePoolSize;
            }

            var battleField = BaseBattleField.Create(battleMgr: this, isLogic: isLogic, type: type);
            
            if (battleField == null)
            {
                return null;
            }
            
            battleField.SetBattleInfo(IDGenerater.GetAndRetain(), seed, args);

            // Awake sets both properties to one object and this class never reassigns them, so
            // both branches reach the same process.
            var battleProcess = isLogic ? LogicBattleProcess : BattleProcess;
            
            battleProcess.OnCreateBattle(battleField);

            // Logs when no BattleServerComponent exists or it is reloading. Example: with
            // s_MaxCount 0, the 31st battle gives 31 > 30 and 31 - 0 > 15, so it logs and
            // s_MaxCount becomes 31; the next log needs more than 46.
            if (SingleComponent<BattleServerComponent>.Instance?.InReload ?? true)
            {
                var count = GetBattleCount() + 1;
                if (count > 30 && count - s_MaxCount > 15)
                {
                    s_MaxCount = count;
                    Log.Error($"v{FVersion}: 当前战斗场数 | {count}");
                }
            }

            var battleId = battleField.BattleId;
            // A repeated id overwrites the dictionary entry but adds a second copy to m_BattleIds.
            m_Battles[battleId] = battleField;
            m_BattleIds.Add(battleId);
            
            return battleField;
        }
        
        /// <summary>
        /// Starts the finish coroutine without waiting or removing the battle; an unknown id is
        /// logged and ignored.
        /// </summary>
        public void FinishBattle(long battleId, Action endAction = null, bool isBalance = true)
        {
            if (!m_Battles.ContainsKey(battleId))
            {
                Log.Error($"尝试结束未记录的战斗ID: {battleId}");
                return;
            }

            var battle = m_Battles[battleId];
            var battleProcess = battle.IsLogic ? LogicBattleProcess : BattleProcess;
            battleProcess.OnFinishBattle(battle, endAction, isBalance).Coroutine();
        }

        public void RemoveBattle(long battleId)
        {
            if (m_Battles.ContainsKey(battleId))
            {
                var battle = m_Battles[battleId];
                m_Battles.Remove(battleId);
                // The id is released before disposing; it stays in m_BattleIds until Update sees
                // it missing.
                IDGenerater.Retain(battleId, false);

                battle.Dispose();
            }
        }

        /// <summary>
        /// Like RemoveBattle but leaves disposal to the caller, and releases the id even if it was
        /// never registered.
        /// </summary>
        public void RemoveBattleId(long battleId)
        {
            m_Battles.Remove(battleId);
            IDGenerater.Retain(battleId, false);
        }

        public void SetHookBattle(BattleType battleType, long battleId)
        {
            // Overwrites any earlier id for the type.
            m_Type2Battles[battleType] = battleId;
        }

        public void Print()
        {

        }
    }
}
