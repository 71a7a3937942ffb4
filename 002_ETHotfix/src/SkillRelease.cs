/*
 * Keeps the live state of each skill release as a DData bag keyed by release ID, with
 * SkillReleaseField supplying the string keys used to read and write that bag. Create or
 * CreateOrGet makes a release, starts its RefCounter at one and sets the counter's zero action to
 * remove the entry. RefRetain and RefRelease then move that count as other work holds the release.
 * Every removal path (the counter, UnAvailable, Remove or Clear) drops the dictionary entry, calls
 * ReleaseCounter on the owning SkillData when its IDs still match, runs the chained release
 * actions and disposes the target array.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Each constant's value is the key string passed to DData Set and Query calls, so a writer and
    /// a reader only meet when both use a constant with the same value and the matching typed
    /// query.
    /// </summary>
    public class SkillReleaseField
    {
        public const string IID = @"IID";
        public const string MainIID = @"MainIID";
        public const string SkillData = @"SkillData";
        public const string SkillDataID = @"SkillDataID";
        public const string BattleType = @"BattleType";
        public const string Config = @"Config";
        public const string Position = @"Position";
        public const string InSelf = @"InSelf";
        public const string SkillDamage = @"SkillDamage";
        public const string Wave = @"Wave";
        public const string MaxWave = @"MaxWave";
        public const string AtkIndex = @"AtkIndex";
        public const string MaxAtkIndex = @"MaxAtkIndex";
        public const string InSkill = @"InSkill";
        public const string SkillReleaseCount = @"SkillReleaseCount";
        public const string InvokeIndex = @"InvokeIndex";
        public const string RefCount = @"RefCount";
        public const string ReleaseAction = @"ReleaseAction";
        public const string MoveEffectDist = @"MoveEffectDist";
        public const string HadAtkTarget = @"HadAtkTarget";
        public const string ReleaseDamage = @"ReleaseDamage";
        public const string AccumulateDamage = @"AccumulateDamage";
        public const string SkillTarget = @"SkillTarget";
        public const string SkillTargets = @"SkillTargets";
        public const string IsUpdateTargets = @"IsUpdateTargets";
        public const string KillTarget = @"KillTarget";
        public const string CheckTriggerId = @"CheckTriggerId";
        public const string CheckTargetId = @"CheckTargetId";
        public const string OriginCure = @"OriginCure";
        public const string CauseSkillDamage = @"CauseSkillDamage";
        public const string LockOnce = @"LockOnce";
        public const string MainSkillCount = @"MainSkillCount";
        public const string IsInit = @"IsInit";
        public const string IsEnd = @"IsEnd";
        public const string IsFinalRelease = @"IsFinalRelease";
        public const string LastSameTargetCrit = @"LastSameTargetCrit";
        public const string NoSameTarget = @"NoSameTarget";
        public const string MoveDown = @"MoveDown";
        public const string MoveAction = @"MoveAction";
        public const string MovePos = @"MovePos";
        public const string LastMovePos = @"LastMovePos";
        public const string MoveBack = @"MoveBack";
        public const string MoveDamage = @"MoveDamage";
        public const string ShieldDamage = @"ShieldDamage";
        public const string IsRemove = @"IsAdd";
        public const string UpdateHp = @"UpdateHp";
        public const string IsInterrupt = @"IsInterrupt";
        public const string LandUnitIndex = @"LandUnitIndex";
        public const string AirUnitIndex = @"AirUnitIndex";
        public const string RecordEffectId = @"RecordEffectId";
        public const string CustomEffectTime = @"CustomEffectTime";
        public const string DisplayFlag = @"DisplayFlag";
        public const string DisplayId = @"DisplayId";
        public const string Upper = @"Upper";
        public const string TempPrefab = @"TempPrefab";
        public const string TempSpeed = @"TempSpeed";
        public const string ShootStartOffset = @"ShootStartOffset";
        public const string BehaveTree = @"BehaveTree";
        public const string InitPassTime = @"InitPassTime";
        public const string ActionDataExcuteCount = @"ActionDataExcuteCount";
        public const string RemoveShieldBuffId = @"RemoveShieldBuffId";
        public const string RemainShield = @"RemainShield";
        public const string CostShield = @"CostShield";
        public const string Flag = @"Flag";
        public const string NoCheckAtkIndex = @"NoCheckAtkIndex";
        public const string IsCrit = @"IsCrit";
        public const string LastDamageIsCrit = @"LastDamageIsCrit";
        public const string BuffTriggerUpper = @"BuffTriggerUpper";
        public const string CondTriggerUpper = @"CondTriggerUpper";
        public const string TargetReleaseID = @"TargetReleaseID";
        public const string HitNumAttrCount = @"HitNumAttrCount";
        public const string BeforeInterrupt = @"BeforeInterrupt";
        public const string NextBuffTime = @"NextBuffTime";
        public const string NormalAtkAnims = @"NormalAtkAnims";
        public const string InReleaseId = @"InReleaseId";
        public const string OnNewReleseAction = @"OnNewReleseAction";
        public const string FromUnitId = @"FromUnitId";
        public const string ReleaseTime = @"ReleaseTime";
        public const string DisableCount = @"DisableCount";
        public const string AvailableCount = @"AvailableCount";
        public const string Disable = @"Disable";
        public const string SelfIsTrigger = @"SelfIsTrigger";
        public const string NarcissusBless = @"NarcissusBless";
        public const string ElectricReturn = @"ElectricReturn";
        public const string _SummonTime = @"_SummonTime";
        public const string _MainSkillEffect = @"_MainSkillEffect";
        public const string MainSkillEffectValue = @"MainSkillEffectValue";
        public const string MainSkillDamageSnapshot = @"MainSkillDamageSnapshot";
        public const string _MainSkillEffectEmblem = @"_MainSkillEffectEmblem";
        public const string _MainSkillEffectDown = @"_MainSkillEffectDown";

        /// <summary>
        /// Reads a range of release keys, each through the typed query matching what is stored
        /// there: long for IDs, Fix64 for damages, distances and times, Fix3 for positions, int for
        /// counters and indices, and Query&lt;T&gt; for object values.
        /// </summary>
        private void Init(DData releaseData)
        {
            long id = releaseData.QueryLong(IID);
            long mainID = releaseData.QueryLong(MainIID);
            SkillData skillData = releaseData.Query<SkillData>(SkillReleaseField.SkillData);
            long skillDataID = releaseData.QueryLong(SkillDataID);
            UnitSkillConfig config = releaseData.Query<UnitSkillConfig>(Config);
            Fix3 position = releaseData.Query<Fix3>(Position);
            bool inSelf = releaseData.QueryBoolean(InSelf);
            Fix64 skillDamage = releaseData.QueryFix64(SkillDamage);
            int wave = releaseData.QueryInt(Wave);
            int maxWave = releaseData.QueryInt(MaxWave);
            int atkIndex = releaseData.QueryInt(AtkIndex);
            int maxAtkIndex = releaseData.QueryInt(MaxAtkIndex);

            bool inSkill = releaseData.QueryBoolean(InSkill);
            int skillReleaseCount = (int)releaseData.QueryInt(SkillReleaseCount);
            int invokeIndex = (int)releaseData.QueryInt(InvokeIndex);
            RefCounter refCount = releaseData.Query<RefCounter>(RefCount);
            System.Action releaseAction = releaseData.Query<System.Action>(ReleaseAction);
            Fix64 moveEffetDist = releaseData.QueryFix64(MoveEffectDist);
            // The HadAtkTarget key is first passed through SimpleString.GetString, so the slot
            // read here is whatever string that call returns rather than the raw constant.
            bool hadAtkTarget = releaseData.QueryBoolean(SimpleString.GetString(HadAtkTarget, 100, true));
            Fix64 releaseDamage = releaseData.QueryFix64(ReleaseDamage);
            long skillTarget = releaseData.QueryLong(SkillTarget);
            LongArray skillTargets = releaseData.Query<LongArray>(SkillTargets);
            bool killTarget = releaseData.QueryBoolean(KillTarget);
            int causeSkillDamage = (int)releaseData.QueryInt(CauseSkillDamage);
            bool lockOnce = releaseData.QueryBoolean(LockOnce);
            int mainSkillCount = (int)releaseData.QueryInt(MainSkillCount);
            bool isEnd = releaseData.QueryBoolean(IsEnd);
            bool isFinalRelease = releaseData.QueryBoolean(IsFinalRelease);
            Fix3 movePos = releaseData.QueryFix3(MovePos);
            bool tempBack = releaseData.QueryBoolean(MoveBack);
            Fix64 moveDamage = releaseData.QueryFix64(MoveDamage);
            bool isRemove = releaseData.QueryBoolean(IsRemove);
            bool isIneterrupt = releaseData.QueryBoolean(IsInterrupt);
            int landUnitIndex = releaseData.QueryInt(LandUnitIndex);
            int airUnitIndex = releaseData.QueryInt(AirUnitIndex);
            long recordEffectId = releaseData.QueryLong(RecordEffectId);
            Fix64 customEffectTime = releaseData.QueryFix64(CustomEffectTime);
            bool displayFlag = releaseData.QueryBoolean(DisplayFlag);
            long displayId = releaseData.QueryLong(DisplayId);
            int upper = (int)releaseData.QueryInt(Upper);
            string tempPrefab = releaseData.QueryString(TempPrefab);
            Fix64 tempSpeed = releaseData.QueryFix64(TempSpeed);
        }
    }
    public class SkillRelease : BattleComponent
    {
        /// <summary>
        /// 技能信息
        /// </summary>
        private Dictionary<long, DData> m_ReleaseData;

        /// <summary>
        /// Debug switches for the whole class: when SkillDebug is on, retain, release and
        /// end-of-skill logs are written only for releases whose config MainID equals SkillDebugID
        /// and whose release ID equals their MainIID.
        /// </summary>
        public static bool SkillDebug = false;
        public static int SkillDebugID = 1300901;

        protected override void OnAwake()
        {
            // The release table exists only after OnAwake; every other member except
            // TryGetAnalyticsSource uses it without a null check, so none of them may be called
            // before awake.
            m_ReleaseData = new Dictionary<long, DData>();
        }

        protected override void OnDisposed()
        {

        }

        /// <summary>
        /// Strict creation: a new ID gets pooled DData and RefCounter objects, while an existing ID
        /// is treated as an error rather than reused.
        /// </summary>
        public DData Create(long id)
        {
            if (!m_ReleaseData.ContainsKey(id))
            {
                DData skillRelease = Pool<DData>.Take();
                RefCounter refCounter = Pool<RefCounter>.Take();
                // The ID is stored inside the bag as well, because Remove(DData) reads IID back to
                // find which dictionary key to drop.
                skillRelease.SetLong(SkillReleaseField.IID, id);
                // 待释放计数
                m_ReleaseData[id] = skillRelease;
                // This starting hold of one belongs to the skill itself; the count can only reach
                // zero after the owner's own RefRelease, e.g. Create gives 1, RefRetain(2) gives
                // 3, and three RefRelease calls bring it to 0.
                refCounter.Retain(1); // 被技能本身占用
                // The zero action captures only the ID, so it looks the entry up again; if the
                // release was already removed by another path, Remove(id) finds nothing and
                // returns.
                refCounter.SetZeroAction(() => { Remove(id); });
                skillRelease.Set(SkillReleaseField.RefCount, refCounter);
            }
            else
            {
                // The existing entry is left untouched and callers get null, so a caller of Create
                // must handle a null result.
                Log.Error($"{BattleField.BattleType}重复创建SkillRelease : {id}");
                return null;
            }

            return m_ReleaseData[id];
        }

        /// <summary>
        /// 技能分发时需进行预创建，以便在分发前后都能访问该ReleaseID
        /// </summary>
        public DData CreateOrGet(long id)
        {
            // Same setup as Create, but an existing entry is returned as it is with no extra
            // Retain, so calling this twice for one ID still leaves the count at one.
            if (!m_ReleaseData.ContainsKey(id))
            {
                DData skillRelease = Pool<DData>.Take();
                RefCounter refCounter = Pool<RefCounter>.Take();
                skillRelease.SetLong(SkillReleaseField.IID, id);
                // 待释放计数
                m_ReleaseData[id] = skillRelease;
                refCounter.Retain(1); // 被技能本身占用
                refCounter.SetZeroAction(() => { Remove(id); });
                skillRelease.Set(SkillReleaseField.RefCount, refCounter);
            }

            return m_ReleaseData[id];
        }

        /// <summary>
        /// All out values are set to zero or null before any return, so on false they hold those
        /// defaults; false means the table is missing, the ID is unknown, or no Config was stored.
        /// </summary>
        public bool TryGetAnalyticsSource(long id, out int skillId, out long mainReleaseId, out string nameKey, out int configMainId)
        {
            skillId = 0;
            mainReleaseId = 0;
            nameKey = null;
            configMainId = 0;

            if (m_ReleaseData == null || !m_ReleaseData.TryGetValue(id, out DData releaseData) || releaseData == null)
            {
                return false;
            }

            UnitSkillConfig config = releaseData.Query<UnitSkillConfig>(SkillReleaseField.Config);
            if (config == null)
            {
                return false;
            }

            skillId = config.Id;
            mainReleaseId = releaseData.QueryLong(SkillReleaseField.MainIID);
            nameKey = config.AnalyticsNameKey;
            configMainId = config.AnalyticsMainId;
            return true;
        }

        /// <summary>
        /// Logs an error and returns null for an unknown ID; the message asks callers to check
        /// availability first, e.g. with UnAvailable.
        /// </summary>
        public DData Get(long id)
        {
            if (!m_ReleaseData.ContainsKey(id))
            {
                Log.Error($"获取空的 SkillRelease : {id}, 请进行可用判断！");
                return null;
            }

            return m_ReleaseData[id];
        }

        /// <summary>
        /// 强制移除技能数据
        /// </summary>
        public void Remove(long id)
        {
            // Removal by ID ignores unknown IDs, which makes repeated calls (for example, the zero
            // action after an earlier forced removal) harmless.
            if (m_ReleaseData.ContainsKey(id))
            {
                Remove(m_ReleaseData[id]);
            }
        }

        private void Remove(DData releaseData)
        {
            if (releaseData == null)
            {
                return;
            }
            // Analytics is told about the release before any cleanup, while the bag still holds
            // its IID.
            BattleField.BattleInfo.Analytics?.RememberRelease(releaseData.QueryLong(SkillReleaseField.IID));
            long id = releaseData.QueryLong(SkillReleaseField.IID);
            // The entry leaves the table before the release action runs, so any call back into
            // Get, UnAvailable or Remove with this ID from inside that action finds nothing.
            if (m_ReleaseData.ContainsKey(id))
            {
                m_ReleaseData.Remove(id);
            }

            SkillData skillData = releaseData.Query<SkillData>(SkillReleaseField.SkillData);
            long skillDataID = releaseData.QueryLong(SkillReleaseField.SkillDataID);
            bool hadCounter = false;
            if (skillData != null && skillDataID != 0)
            {
                // The SkillData object is only treated as this release's owner while its
                // InstanceId still equals the SkillDataID recorded for the release; otherwise its
                // counter is left alone.
                if (skillData.InstanceId == skillDataID)
                {
                    // ReleaseCounter is skipped when the SkillData's ReleaseID is this same ID;
                    // hadCounter is still set, and only the debug log reads it.
                    if (skillData.ReleaseID != id)
                    {
                        skillData.ReleaseCounter();
                    }
                    hadCounter = true;
                }
            }

            RefCounter refCounter = releaseData.Query<RefCounter>(SkillReleaseField.RefCount);
            if (refCounter != null)
            {
                if (SkillDebug)
                {
                    long mainId1 = releaseData.QueryLong(SkillReleaseField.MainIID);
                    UnitSkillConfig config = releaseData.Query<UnitSkillConfig>(SkillReleaseField.Config);
                    if (config != null && mainId1 == id && refCounter.RefCount < 9000 && hadCounter && config.MainID == SkillDebugID)
                        Log.Info($"技能结束引用： {mainId1}");
                }
                refCounter = null;
            }

            // 传统技能结束逻辑
            System.Action releaseAction = releaseData.Query<System.Action>(SkillReleaseField.ReleaseAction);
            // Runs every action chained by AddReleaseAction, in the order they were added.
            if (releaseAction != null)
            {
                releaseAction();
            }

            // The target array is disposed last, after the release action, so that action can
            // still read SkillTargets.
            LongArray targets = releaseData.Query<LongArray>(SkillReleaseField.SkillTargets);
            if (targets != null)
            {
                targets.Dispose();
            }
        }

        public void Clear()
        {
            // Keys are copied first because Remove deletes from the dictionary, and removing
            // during direct enumeration of Keys would throw.
            List<long> copy = new List<long>(m_ReleaseData.Keys);
            for (int i = 0; i < copy.Count; i++)
            {
                long id = copy[i];
                Remove(id);
            }
        }

        public void Print()
        {
            // Writes the number of live releases at error level, so it shows up even where lower
            // log levels are filtered out.
            Log.Error($"ReleaseData： {m_ReleaseData.Count}");
        }

        /// <summary>
        /// An unknown ID counts as unavailable; with isRelease left true, a known but stale release
        /// is also removed as a side effect of this check.
        /// </summary>
        public bool UnAvailable(long releaseID, bool isRelease = true)
        {
            if (!m_ReleaseData.ContainsKey(releaseID))
            {
                return true;
            }

            return UnAvailable(m_ReleaseData[releaseID], isRelease);
        }

        private bool UnAvailable(DData releaseData, bool isRelease = true)
        {
            if (releaseData == null)
            {
                return true;
            }

            SkillData skillData = releaseData.Query<SkillData>(SkillReleaseField.SkillData);
            long skillDataID = releaseData.QueryLong(SkillReleaseField.SkillDataID);

            // A release is stale when it has no SkillData or recorded ID, when the SkillData now
            // carries a different InstanceId than recorded, or when the SkillData reports its unit
            // as unavailable.
            if (skillData == null || skillDataID == 0 || skillData.InstanceId != skillDataID || !skillData.UnitAvailable)
            {
                // 为保证数据正确性，每次发现不可用时尝试移除数据
                if (isRelease)
                    Remove(releaseData);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds count holds to a known release; unknown IDs and bags without a RefCounter are
        /// ignored, and nothing here checks that count is positive.
        /// </summary>
        public void RefRetain(long releaseID, int count = 1)
        {
            if (!m_ReleaseData.ContainsKey(releaseID))
            {
                return;
            }

            DData releaseData = m_ReleaseData[releaseID];
            RefCounter counter = releaseData?.Query<RefCounter>(SkillReleaseField.RefCount);
            if (counter != null)
            {
                counter.Retain(count);
                if (SkillDebug)
                {
                    UnitSkillConfig config = releaseData.Query<UnitSkillConfig>(SkillReleaseField.Config);
                    long mainId2 = releaseData.QueryLong(SkillReleaseField.MainIID);
                    if (releaseID == mainId2 && config != null && config.MainID == SkillDebugID)
                        Log.Warning($"技能[{config.Id}-{releaseID}]占用 + {count} => {counter.RefCount}");
                }
            }
            else
            {
                if (releaseData != null)
                {
                    UnitSkillConfig config = releaseData.Query<UnitSkillConfig>(SkillReleaseField.Config);
                }
            }
        }

        /// <summary>
        /// Drops one hold. An unknown ID is ignored, and a known release with no RefCounter is
        /// removed outright, since nothing could otherwise bring it to zero.
        /// </summary>
        public void RefRelease(long releaseID)
        {
            if (!m_ReleaseData.ContainsKey(releaseID))
            {
                return;
            }

            DData releaseData = m_ReleaseData[releaseID];
            RefCounter counter = releaseData?.Query<RefCounter>(SkillReleaseField.RefCount);
            if (counter == null)
            {
                if (releaseData != null)
                {
                    UnitSkillConfig config = releaseData.Query<UnitSkillConfig>(SkillReleaseField.Config);
                }
                Remove(releaseID);
                return;
            }

            if (SkillDebug)
            {
                UnitSkillConfig config = releaseData.Query<UnitSkillConfig>(SkillReleaseField.Config);
                long mainId3 = releaseData.QueryLong(SkillReleaseField.MainIID);
                if (releaseID == mainId3 && config != null && config.MainID == SkillDebugID)
                    Log.Warning($"技能[{config.Id}-{releaseID}]占用 - 1 => {counter.RefCount - 1}");
            }

            // 最终解除技能占用时，尝试进行结束技能
            if (counter.RefCount == 1)
            {
                // A count of one means this call would release the last hold. The IsFinalRelease
                // flag makes the Final trigger fire once per release, even if handlers retain
                // again and the count later returns to one.
                bool tempFinalRelease = releaseData.QueryBoolean(SkillReleaseField.IsFinalRelease);
                if (!tempFinalRelease)
                {
                    releaseData.SetBoolean(SkillReleaseField.IsFinalRelease, true);
                    // 最后一次释放技能时
                    SkillData skillData = releaseData.Query<SkillData>(SkillReleaseField.SkillData);
                    if (skillData != null && skillData.SkillComponent != null)
                    {
                        // Final is triggered before the counter is decremented, so handlers still
                        // find the release in the table and can read its data or RefRetain it.
                        skillData.SkillComponent.OnTriggerSkill(RefTriggerType.Final, releaseID);
                    }
                }
            }

            // The availability check may remove a stale release itself; in that case the counter
            // is not decremented, because the data is already gone.
            if (!UnAvailable(releaseID))
            {
                counter.Release(1);
            }
        }

        /// <summary>
        /// Chains end-of-release callbacks. A null action or unknown ID is ignored; the first
        /// action is stored as is, and later ones are combined after it, e.g. adding A then B runs
        /// A then B at removal.
        /// </summary>
        public void AddReleaseAction(long releaseID, System.Action action)
        {
            if (action == null || !m_ReleaseData.ContainsKey(releaseID))
            {
                return;
            }
            DData releaseData = m_ReleaseData[releaseID];
            if (!releaseData.ContainsKey(SkillReleaseField.ReleaseAction))
            {
                releaseData.Set(SkillReleaseField.ReleaseAction, action);
                return;
            }

            System.Action originAction = releaseData.Query<System.Action>(SkillReleaseField.ReleaseAction);
            originAction += action;
            // Delegates are immutable, so += builds a new combined delegate that must be stored
            // back under the key; without this Set, only the earlier actions would run.
            releaseData.Set(SkillReleaseField.ReleaseAction, originAction);
        }
    }
}
