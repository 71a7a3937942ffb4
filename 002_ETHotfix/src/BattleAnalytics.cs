/*
 * Collects per-event analytics alongside the legacy damage statistics and writes them as a
 * JSON-lines event file plus a summary JSON file. Callers build an event with Begin, which
 * resolves skill and release attribution through a cache of release snapshots and the battle's
 * SkillRelease. They then either Commit it after the legacy statistics accept it, adding it to
 * per-owner Row totals and per-skill buckets, or Exclude it. Write stamps each event with run id,
 * sequence, frame and wave, and buffers the serialized lines for batched appends. Export
 * reconciles the rows against DamageCount, groups skill rows into main-skill families and writes
 * the summary; Dispose exports an aborted capture if that has not happened yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ETHotfix
{
    /// <summary>
    /// 战斗过程分析采集器。
    ///
    /// 只观察历史伤害统计已经确认进入战斗的伤害、护盾和治疗事件；未计入
    /// 最终统计的历史事件同样不计入采集器。采集失败永久停用，绝不改变
    /// 战斗流程。统一 runId、帧号、波次和序号把过程事件与历史最终日志关联。
    /// </summary>
    public sealed class BattleAnalytics : IDisposable
    {
        /// <summary>
        /// Source of the frame counter, battle info, DamageCount, SkillRelease and unit lookups
        /// used throughout.
        /// </summary>
        private readonly BaseBattleField m_Battle;
        /// <summary>
        /// Lazily created memo of resolved skill families by skill id. All shown callers reach it
        /// from Export, so entries reflect m_Skills as it stands at export time.
        /// </summary>
        private Dictionary<int, SkillFamily> m_Families;
        /// <summary>
        /// Buffered lines are appended in batches. For example, the 256th buffered Write triggers
        /// one append of 256 lines.
        /// </summary>
        private const int FlushEveryLines = 256;
        /// <summary>
        /// Stays null until the constructor has created or truncated the file. While it is null,
        /// Write counts each event as dropped instead of buffering it.
        /// </summary>
        private string m_EventsPath;
        /// <summary>
        /// Incremented by every Write, including capture start/end, excluded events and dropped
        /// events. Exported as eventCount.
        /// </summary>
        private long m_Sequence;
        /// <summary>
        /// Incremented for writes with no events path and for each Fail call. Any nonzero value
        /// makes captureComplete false.
        /// </summary>
        private long m_Dropped;
        private bool m_Exported;
        private bool m_Disposed;
        private bool m_CaptureFailed;
        /// <summary>
        /// Common path prefix for both the .events.jsonl file and the .summary.json file.
        /// </summary>
        private readonly string m_Prefix;
        private readonly int m_StartFrame;
        /// <summary>
        /// Keyed by "camp:ownerId", so the same owner id counted under both Player and Enemy gets
        /// two separate rows.
        /// </summary>
        private readonly Dictionary<string, Row> m_Rows = new Dictionary<string, Row>();
        /// <summary>
        /// Keyed by instance id string. The first registration wins, and the values are exported
        /// unchanged as the summary's "units" list.
        /// </summary>
        private readonly Dictionary<string, object> m_Units = new Dictionary<string, object>();
        /// <summary>
        /// Maps an analytics attack skill id to the unit config ids that declare it. Export uses it
        /// for isUnitAttackSkill and attackSkillOfUnits.
        /// </summary>
        private readonly Dictionary<int, HashSet<int>> m_AttackSkills = new Dictionary<int, HashSet<int>>();
        /// <summary>
        /// Release id to an attribution-only snapshot, filled by ResolveRelease. Later lookups for
        /// the same release, and for children naming it as root, reuse it instead of querying
        /// SkillRelease again.
        /// </summary>
        private readonly Dictionary<long, BattleAnalyticsEvent> m_Releases = new Dictionary<long, BattleAnalyticsEvent>();
        /// <summary>
        /// Every skill id seen during capture, with its name key, config main id and observed
        /// roots. Export lists exactly these ids as skillDefinitions.
        /// </summary>
        private readonly Dictionary<int, SkillMeta> m_Skills = new Dictionary<int, SkillMeta>();
        /// <summary>
        /// Ordered and duplicate-free. Any entry makes captureComplete false.
        /// </summary>
        private readonly List<string> m_IncompleteReasons = new List<string>();
        private readonly List<string> m_Pending = new List<string>();

        /// <summary>一次战斗实例的唯一标识，不把多次战报强行求和。</summary>
        public readonly string RunId = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Records the start frame and opens the event file. A nonzero current frame means earlier
        /// events were missed, so the capture is flagged incomplete from the start. If directory or
        /// file creation throws, Fail leaves m_EventsPath null and the collector inactive.
        /// </summary>
        public BattleAnalytics(BaseBattleField battle, string directory)
        {
            m_Battle = battle;
            int currentFrame = battle.FrameTimer?.FrameCount ?? 0;
            m_StartFrame = currentFrame;
            if (currentFrame > 0)
                MarkIncomplete("capture_started_after_frame_zero");
            // Produces "<directory>/battle-<BattleType>-<RunId>"; the run id keeps repeated runs
            // of one battle type in distinct files.
            m_Prefix = Path.Combine(
                directory,
                $"battle-{battle.BattleType}-{RunId}");
            try
            {
                Directory.CreateDirectory(directory);
                string path = m_Prefix + ".events.jsonl";
                // Creating or truncating the file before storing the path ensures m_EventsPath is
                // only set once the file exists.
                File.WriteAllText(path, string.Empty);
                m_EventsPath = path;
                // Becomes sequence 1, since nothing has been written yet.
                Write(new BattleAnalyticsEvent { eventType = "capture_start" });
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        /// <summary>
        /// Public and not gated by Inactive, so reasons can still be added after failure or export.
        /// A reason added twice is stored once.
        /// </summary>
        public void MarkIncomplete(string reason)
        {
            if (!m_IncompleteReasons.Contains(reason))
                m_IncompleteReasons.Add(reason);
        }

        void Fail(Exception e)
        {
            // Permanent: nothing in the class clears this flag. After it is set, Inactive is true
            // and Begin, Commit, Exclude, Write and the release hooks return early. Export still
            // runs its own steps because it checks only the exported and disposed flags.
            m_CaptureFailed = true;
            MarkIncomplete("analytics_io_or_capture_failure");
            m_Dropped++;
        }
        /// <summary>
        /// True once any of disposed, exported or failed is set. Guards every capture entry point.
        /// </summary>
        bool Inactive => m_Disposed || m_Exported || m_CaptureFailed;

        /// <summary>登记一个可以成为来源的队伍、召唤物或 ECS 部件。</summary>
        public void Register(UnitData data)
        {
            // Not gated by Inactive and has no try block; its shown callers, Begin and
            // RegisterRoster, catch exceptions around it.
            if (data == null) return;
            string unitId = Id(data.Id);
            // A unit is snapshotted once, so campAtRegistration and level keep their first-seen
            // values for the rest of the run.
            if (m_Units.ContainsKey(unitId)) return;
            var config = UnitConfigCategory.AnalyticsConfig(data.UnitId);
            int attackSkillId = config?.AnalyticsAttackSkillId ?? 0;
            // Units whose analytics config has no positive attack skill id are registered without
            // an attack-skill mapping.
            if (attackSkillId > 0)
            {
                if (!m_AttackSkills.TryGetValue(attackSkillId, out HashSet<int> units))
                    m_AttackSkills[attackSkillId] = units = new HashSet<int>();
                units.Add(data.UnitId);
            }
            // The unit config id is stored as a number, while instance and master ids go through
            // Id and become strings.
            m_Units[unitId] = new Dictionary<string, object>
            {
                ["unitInstanceId"] = unitId,
                ["unitConfigId"] = data.UnitId,
                ["name"] = BattleAnalyticsMetadata.UnitName(data.UnitId),
                ["campAtRegistration"] = data.BattleCamp.ToString(),
                ["level"] = data.Level,
                ["quality"] = data.Quality,
                ["slot"] = data.Site,
                ["teamIndex"] = data.TeamData?.CampNo ?? 0,
                ["masterInstanceId"] = Id(data.MasterID),
                ["masterSkillId"] = data.MasterSkill,
                ["isSummon"] = data.IsSummon,
                ["attackSkillId"] = attackSkillId
            };
        }

        /// <summary>
        /// Walks every team listed in BattleTeams and skips ids missing from BattleTeamDict. One
        /// exception stops the remaining teams and fails the collector.
        /// </summary>
        public void RegisterRoster()
        {
            if (Inactive) return;
            try
            {
                foreach (long teamId in m_Battle.BattleTeams)
                {
                    if (!m_Battle.BattleTeamDict.TryGetValue(teamId, out TeamData team))
                        continue;
                    foreach (long unitId in team.GetAllUnit())
                        Register(team.GetUnit(unitId));
                }
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }
        /// <summary>
        /// Ids are written as decimal strings, matching the summary's declared encoding
        /// "IDs:string".
        /// </summary>
        static string Id(long value) => value.ToString();

        /// <summary>
        /// Overwrites the config id, display name and hero flag together, so the three always
        /// describe the same unit config.
        /// </summary>
        static void ApplyUnitConfig(Row row, int unitId)
        {
            row.unitConfigId = unitId;
            row.name = BattleAnalyticsMetadata.UnitName(unitId);
            row.isHero = UnitConfigCategory.AnalyticsIsHero(unitId);
        }

        /// <summary>
        /// Creates rows lazily. Config is applied here only when the unit has UnitData; otherwise
        /// unitConfigId stays 0 until Commit or Export sets it from the legacy DamageInfo.
        /// </summary>
        Row GetRow(long id, string camp, SubUnit unit = null)
        {
            string key = camp + ":" + Id(id);
            if (!m_Rows.TryGetValue(key, out Row row))
            {
                row = new Row { id = Id(id), camp = camp };
                if (unit?.UnitData != null) ApplyUnitConfig(row, unit.UnitId);
                m_Rows.Add(key, row);
            }
            return row;
        }

        /// <summary>来源是攻击者自身；目标是状态属主。releaseId==0 表示普通攻击。</summary>
        public BattleAnalyticsEvent Begin(
            SubUnit source,
            SubUnit target,
            long releaseId,
            BuffData buff = null,
            BattleAnalyticsEvent sourceEvent = null)
        {
            // Builds an event but writes nothing. Returns null when inactive or on failure, and
            // Commit and Exclude treat null as a no-op, so callers need no separate check.
            if (Inactive) return null;
            try
            {
                // Registers both units so instance ids used in events also appear in the summary's
                // unit list.
                Register(source?.UnitData);
                Register(target?.UnitData);
                // A release id of 0 starts as a resolved normal attack. Any other id starts as
                // unknown until ResolveRelease or the buff and summon branches below change it.
                bool directAttack = releaseId == 0;
                var entry = new BattleAnalyticsEvent
                {
                    sourceUnitInstanceId = Id(source?.Id ?? 0),
                    targetUnitInstanceId = Id(target?.Id ?? 0),
                    camp = source?.BattleCamp.ToString() ?? "Other",
                    targetCamp = target?.BattleCamp.ToString() ?? "Other",
                    sourceCategory = directAttack ? "normal_attack" : "other",
                    attributionStatus = directAttack ? "resolved" : "unknown",
                    skillKind = directAttack ? 52 : 0,
                    castId = "0",
                    rootCastId = "0",
                    attributionRule = "direct"
                };

                // Damage releases cross unit hooks (e.g. Return_Damage) before
                // their original attack snapshot is deployed. Let the snapshot
                // resolver recover those releases from the original owner.
                long resolveId = buff != null && buff.FromSkillRelease > 9999999 ?
                    buff.FromSkillRelease : releaseId;
                // ResolveRelease ignores ids up to 9999999, so a normal attack (0) keeps the
                // defaults set above.
                ResolveRelease(entry, resolveId);

                // Only SkillDeployer has a release context. BuffManager reuses
                // cached SkillData for deployed, periodic deployed and continued
                // damage; copying that cache over the release context creates
                // false delayed/continued labels. Legacy buff damage has no
                // SkillData and therefore intentionally carries no skill id.
                if (buff != null)
                {
                    // Buff events always get category "buff", even when the release resolved to
                    // "skill" above.
                    entry.buffId = buff.BuffId;
                    entry.buffInstanceId = Id(buff.Id);
                    entry.sourceCategory = "buff";
                    // These unique BuffEvents are keyed by their signed BuffID,
                    // while FromSkillID is the unsigned GoodsId of a unit skill.
                    // The signed value is only an attribution identity.
                    if (entry.skillId == 0 && buff.FromSkillID > 0)
                    {
                        // Used only when the release gave no skill id. The root is cleared and the
                        // status lowered to skill_only, so no family is claimed for the buff.
                        entry.skillId = buff.FromSkillID;
                        entry.rootSkillId = 0;   // 状态本身不是发动该状态的技能树
                        entry.attributionStatus = "skill_only";
                        entry.attributionOrigin = "buff_skill_id";
                        RememberSkill(entry.skillId);
                    }
                }
                // Runs after the buff branch, so a summon source's category wins over "buff", and
                // a positive MasterSkill replaces the root skill.
                if (source is { UnitData: { IsSummon: true } })
                {
                    entry.sourceCategory = "summon";
                    if (source.UnitData.MasterSkill > 0)
                    {
                        entry.rootSkillId = source.UnitData.MasterSkill;
                        RememberSkill(entry.rootSkillId);
                    }
                }
                if (sourceEvent != null)
                {
                    // Applied last, so a heal caused by damage takes all attribution fields from
                    // the causing event. causedBySequence is that event's sequence, which stays 0
                    // if it was never written.
                    CopySource(sourceEvent, entry);
                    entry.attributionOrigin = "damage_caused_heal";   // 回血 id 是 caster，不是实际加血 id
                    entry.causedBySequence = sourceEvent.sequence;
                }
                return entry;
            }
            catch (Exception e)
            {
                Fail(e);
                return null;
            }
        }

        /// <summary>
        /// Copies only attribution fields. Unit ids, camps, amounts and attributionOrigin of the
        /// target are left as they are.
        /// </summary>
        public static void CopySource(BattleAnalyticsEvent source,
                                       BattleAnalyticsEvent target)
        {
            target.skillId = source.skillId;
            target.rootSkillId = source.rootSkillId;
            target.castId = source.castId;
            target.rootCastId = source.rootCastId;
            target.skillKind = source.skillKind;
            target.buffId = source.buffId;
            target.buffInstanceId = source.buffInstanceId;
            target.sourceCategory = source.sourceCategory;
            target.attributionStatus = source.attributionStatus;
        }

        void RememberSkill(int id, string capturedKey = null, int configMainId = 0)
        {
            // Non-positive ids are never stored, so they never appear in skillDefinitions.
            if (id <= 0) return;
            if (!m_Skills.TryGetValue(id, out SkillMeta meta))
                m_Skills[id] = meta = new SkillMeta();
            // A non-empty captured key always replaces the stored one. Otherwise a config lookup
            // runs only while the key is still null. For example, calls with (5), then (5,"K",7),
            // then (5) end with key "K" and main id 7.
            if (!string.IsNullOrEmpty(capturedKey) || meta.nameKey == null)
                meta.nameKey = capturedKey ?? UnitSkillConfigCategory.AnalyticsNameKey(id);
            if (configMainId > 0) meta.configMainId = configMainId;
        }

        /// <summary>
        /// Tries the snapshot cache first, then SkillRelease. If neither knows the release, the
        /// entry is left unchanged and nothing is cached, so a later call for the same id tries
        /// again.
        /// </summary>
        void ResolveRelease(BattleAnalyticsEvent entry, long releaseId)
        {
            // Ids at or below 9999999 are never resolved as releases.
            if (releaseId <= 9999999) return;
            // A cache hit copies the stored attribution and marks its origin as coming from the
            // cache rather than a fresh snapshot.
            if (m_Releases.TryGetValue(releaseId, out BattleAnalyticsEvent release))
            {
                entry.skillId = release.skillId;
                entry.rootSkillId = release.rootSkillId;
                entry.castId = release.castId;
                entry.rootCastId = release.rootCastId;
                entry.skillKind = release.skillKind;
                entry.sourceCategory = "skill";
                entry.attributionStatus = release.attributionStatus;
                entry.attributionOrigin = "release_snapshot_cache";
                return;
            }
            var skillRelease = m_Battle.SkillRelease;
            if (skillRelease == null || !skillRelease.TryGetAnalyticsSource(
                    releaseId, out int skillId, out long releaseRootId,
                    out string skillKey, out int skillConfigMainId)) return;

            // A fresh top-level release is its own root: skill and root skill match, and the cast
            // and root cast ids fall back to the release id when no root id is given.
            entry.skillId = skillId;
            entry.rootSkillId = skillId;
            entry.castId = Id(releaseId);
            entry.rootCastId = Id(releaseRootId > 0 ? releaseRootId : releaseId);
            entry.attributionOrigin = "release_snapshot";
            entry.sourceCategory = "skill";
            entry.attributionStatus = "resolved";
            // Only a child release, whose root differs from itself, needs its root skill looked up
            // separately.
            if (releaseRootId > 0 && releaseRootId != releaseId)
            {
                // Root dispatch is a separate atomic operation. It is normally
                // resolved before its child, but never invent a family by
                // re-reading current config if the root cannot be cached.
                if (m_Releases.TryGetValue(releaseRootId, out BattleAnalyticsEvent root))
                    entry.rootSkillId = root.rootSkillId;
                else if (skillRelease.TryGetAnalyticsSource(
                    releaseRootId, out int rootSkillId, out _,
                    out string rootKey, out int rootConfigMain))
                {
                    entry.rootSkillId = rootSkillId;
                    RememberSkill(rootSkillId, rootKey, rootConfigMain);
                }
                else
                    entry.rootSkillId = 0;
                // If no root skill is found, the status is lowered to skill_only instead of naming
                // a family.
                if (entry.rootSkillId == 0)
                    entry.attributionStatus = "skill_only";
            }
            // The snapshot's name key and config main id are stored now so export-time naming does
            // not depend on later config reads.
            RememberSkill(entry.skillId, skillKey, skillConfigMainId);
            if (entry.rootSkillId != entry.skillId) RememberSkill(entry.rootSkillId);
            // Stores a separate copy of just the attribution fields, so later edits to the entry
            // by Begin's buff, summon or source branches do not change the cache.
            m_Releases[releaseId] = new BattleAnalyticsEvent
            {
                skillId = entry.skillId,
                rootSkillId = entry.rootSkillId,
                castId = entry.castId,
                rootCastId = entry.rootCastId,
                skillKind = entry.skillKind,
                attributionStatus = entry.attributionStatus
            };
        }

        /// <summary>
        /// Resolves and caches a release with a throwaway event, so later Begin calls for that id,
        /// or for children naming it as root, hit the cache.
        /// </summary>
        public void RememberRelease(long releaseId)
        {
            if (Inactive) return;
            try
            {
                ResolveRelease(new BattleAnalyticsEvent(), releaseId);
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }


        /// <summary>
        /// Records one cast event per call. Begin with no target and release 0 gives normal-attack
        /// defaults, which the following lines overwrite with the cast's own skill fields.
        /// </summary>
        public void RecordCast(SkillData skill, long rootId)
        {
            try
            {
                var entry = Begin(skill.Unit, null, 0);
                if (entry == null) return;
                entry.eventType = "cast";
                entry.skillKind = 0;
                entry.skillId = skill.SkillID;
                entry.rootSkillId = skill.SkillID;
                entry.rootCastId = Id(rootId);
                entry.castId = Id(rootId); // Main 的 releaseId 就是 rootReleaseId
                // If the root release is already cached, the cast inherits the root's family
                // instead of counting as its own root.
                if (m_Releases.TryGetValue(rootId, out BattleAnalyticsEvent release))
                    entry.rootSkillId = release.rootSkillId;
                entry.sourceCategory = skill.Unit.UnitData.IsSummon ? "summon" : "skill";
                entry.attributionStatus = "resolved";
                RememberSkill(skill.SkillID, skill.Config?.AnalyticsNameKey,
                              skill.Config?.AnalyticsMainId ?? 0);
                // The committed owner is the unit's damage-count source id, which may differ from
                // the casting unit itself.
                long ownerId = skill.Unit.GetDamageCountSourceId();
                // value and type are not used here, because Commit skips the amount branch for
                // events whose type is "cast".
                Commit(entry, skill.Unit, ownerId, 0, 0);
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        public void Exclude(BattleAnalyticsEvent entry, string reason)
        {
            // Excluded events are written with a reason but never reach row or skill totals.
            // Marking them committed blocks any later Commit of the same event.
            if (entry == null || entry.committed || Inactive) return;
            entry.committed = true;
            entry.excludedReason = reason;
            Write(entry);
        }

        /// <summary>历史统计函数成功返回后调用。失败的历史调用不到达这里。</summary>
        public void Commit(BattleAnalyticsEvent entry, SubUnit source,
            long ownerId, int value, int type)
        {
            // The committed flag limits each event to a single Commit or Exclude, so repeated
            // calls cannot double-count.
            if (entry == null || entry.committed || Inactive) return;
            try
            {
                entry.ownerId = Id(ownerId);
                // The owner is looked up in player statistics first, then enemy. The resulting
                // camp overrides the one Begin took from the source unit.
                DamageInfo damageInfo = m_Battle.DamageCount.GetPlayerDamageInfo(ownerId);
                bool player = damageInfo != null;
                if (!player)
                    damageInfo = m_Battle.DamageCount.GetEnemyDamageInfo(ownerId);
                entry.camp = player ? "Player" : "Enemy";
                if (damageInfo == null)
                {
                    Exclude(entry, "owner_not_in_legacy_statistics");
                    return;
                }
                SubUnit unit = m_Battle.GetUnit(ownerId, false);
                // Compares the source's battle camp with its real camp. A difference gives
                // "mutiny"; otherwise summon, part unit and monster are checked in that order. A
                // null source compares null with null and ends at "direct".
                entry.attributionRule = source?.UnitData?.BattleCamp ==
                    source?.UnitData?.RealCamp
                    ? source is { UnitData: { IsSummon: true } }
                        ? "summoner"
                        : source is PartUnit
                            ? "parent_unit"
                            : source is { UnitData: { IsMonster: true } }
                                ? "monster_config_group"
                                : "direct"
                    : "mutiny";
                // Prefers the owner's unit for new rows, but the legacy DamageInfo unit id always
                // decides the row's config afterwards.
                Row row = GetRow(ownerId, entry.camp, unit ?? source);
                if (row.unitConfigId != damageInfo.UnitId)
                    ApplyUnitConfig(row, damageInfo.UnitId);

                if (entry.eventType != "cast")
                {
                    // Type 2 is recorded as heal with value in effectiveHeal; every other type is
                    // damage with value in damageReported.
                    entry.eventType = type == 2
                        ? "heal"
                        : "damage";
                    if (type == 2)
                        entry.effectiveHeal = value;
                    else
                    {
                        entry.damageReported = value;
                        // The remainder is kept only when the split is available. For example,
                        // value 100 with hpDamage 70 and shieldDamage 20 leaves a delta of 10.
                        if (entry.splitAvailable)
                            entry.unclassifiedDamageDelta = value - entry.hpDamage - entry.shieldDamage;
                    }
                }
                row.totals.Add(entry);
                // Records that a child skill was fired from a given root. ResolveFamily later uses
                // these roots when the numeric rule cannot confirm a family.
                if (entry.skillId > 0 && entry.rootSkillId > 0 && entry.rootSkillId != entry.skillId)
                {
                    RememberSkill(entry.skillId);
                    m_Skills[entry.skillId].observedRoots.Add(entry.rootSkillId);
                }
                // Buckets by skill, root and category, such as "1201:1200:skill". The first event
                // in each bucket is kept in sources and supplies that bucket's ids and names at
                // export.
                string skillKey = entry.skillId + ":" + entry.rootSkillId + ":" + entry.sourceCategory;
                if (!row.skills.TryGetValue(skillKey, out BattleAnalyticsTotals skillTotals))
                {
                    skillTotals = new BattleAnalyticsTotals();
                    row.skills.Add(skillKey, skillTotals);
                    row.sources.Add(skillKey, entry);
                }
                skillTotals.Add(entry);
                // Set only after all totals are updated. An exception earlier leaves the event
                // uncommitted and fails the collector.
                entry.committed = true;
                Write(entry);
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        void Write(BattleAnalyticsEvent entry)
        {
            if (Inactive) return;
            try
            {
                // Stamping happens before the path check, so dropped events still use up a
                // sequence number and eventCount includes them.
                entry.runId = RunId;
                entry.sequence = ++m_Sequence;
                entry.frame = m_Battle.FrameTimer?.FrameCount ?? 0;
                entry.wave = m_Battle.BattleInfo.Wave;
                if (m_EventsPath == null)
                {
                    m_Dropped++;
                    return;
                }
                // Buffered lines are not on disk until FlushPending runs, either at the batch
                // size, in Export or in Dispose.
                m_Pending.Add(SerializeLine(entry));
                if (m_Pending.Count >= FlushEveryLines)
                    FlushPending();
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        /// <summary>
        /// Has no try block of its own; every shown caller catches around it. The buffer is cleared
        /// before the append, so a failed append loses that chunk instead of writing it twice
        /// later.
        /// </summary>
        void FlushPending()
        {
            if (m_EventsPath == null || m_Pending.Count == 0) return;
            // Every line, including the last, ends with a newline, keeping each appended chunk
            // valid JSON-lines.
            string chunk = string.Join("\n", m_Pending) + "\n";
            m_Pending.Clear();
            File.AppendAllText(m_EventsPath, chunk);
        }

        /// <summary>
        /// LitJson with PrettyPrint off produces compact JSON, so each event fits on one line of
        /// the events file.
        /// </summary>
        public static string SerializeLine(object value)
        {
            var writer = new LitJson.JsonWriter { PrettyPrint = false };
            LitJson.JsonMapper.ToJson(value, writer);
            return writer.ToString();
        }

        /// <summary>
        /// Default localization key for any skill id that has no stored name key.
        /// </summary>
        static string SkillKeyOf(int id) => "Skill_" + id;

        /// <summary>
        /// A skill counts as known if it was seen in this battle, exists in loaded config, has a
        /// translated default key, or is the config main id of a seen skill. The last check scans
        /// all stored skills.
        /// </summary>
        bool IsKnownSkill(int id)
        {
            if (m_Skills.ContainsKey(id) ||
                UnitSkillConfigCategory.AnalyticsExists(id) ||
                BattleAnalyticsMetadata.HasTranslation(SkillKeyOf(id)))
                return true;
            foreach (var meta in m_Skills.Values)
                if (meta.configMainId == id) return true;
            return false;
        }

        /// <summary>
        /// Tried in order: the rule result equal to the skill itself, equal to its config main id,
        /// or a known skill. Failing those, the single family shared by the observed release roots
        /// is used. Otherwise the main skill is 0 with the rule candidate kept for audit.
        /// </summary>
        SkillFamily ResolveFamily(int id)
        {
            m_Skills.TryGetValue(id, out SkillMeta meta);
            int configMain = meta != null ? meta.configMainId : 0;
            // Exported MainID is filtered to config records whose KeyName is a
            // skill-name key. It is the real name pointer; values such as the
            // ability id 47090000 or lightBallStatus are deliberately ignored.
            int graphMain = configMain > 0 ? configMain : id;
            int candidate = BattleAnalyticsMetadata.MainSkillByRule(graphMain);
            if (candidate == id) return new SkillFamily { mainSkillId = id, origin = "self" };
            if (candidate == configMain) return new SkillFamily { mainSkillId = candidate, origin = "config_main_id" };
            if (IsKnownSkill(candidate)) return new SkillFamily { mainSkillId = candidate, origin = "id_rule_confirmed" };

            // Status/scene ids have no numeric parent but may reference a known
            // ability id. Never decode such a reference further: the known root
            // itself is the displayed main skill.
            HashSet<int> knownViaRelease = new HashSet<int>();
            foreach (int root in meta?.observedRoots ?? Enumerable.Empty<int>())
            {
                // A root equal to the skill itself is skipped, so a skill never becomes its own
                // parent through a release.
                int parent = root == id ? 0 : Family(root).mainSkillId;
                if (parent > 0) knownViaRelease.Add(parent);
            }
            // Exactly one distinct parent family is accepted. Two or more are reported as
            // ambiguous rather than picking one.
            if (knownViaRelease.Count == 1)
                return new SkillFamily { mainSkillId = knownViaRelease.First(), candidate = candidate, origin = "shared_via_release" };

            return new SkillFamily
            {
                mainSkillId = 0,
                candidate = candidate,
                origin = knownViaRelease.Count > 1 ? "shared_multiple_releases" : "id_rule_unconfirmed"
            };
        }

        /// <summary>
        /// Uses the skill's own family when it resolves. Otherwise it uses the root skill's family
        /// with origin row_release_root, and otherwise 0. A non-positive skill id gives 0 with a
        /// null origin.
        /// </summary>
        int RowMainSkill(BattleAnalyticsEvent source, out string origin)
        {
            origin = null;
            if (source.skillId <= 0) return 0;
            SkillFamily own = Family(source.skillId);
            if (own.mainSkillId > 0)
            {
                origin = own.origin;
                return own.mainSkillId;
            }
            if (source.rootSkillId > 0 && source.rootSkillId != source.skillId)
            {
                int viaRoot = Family(source.rootSkillId).mainSkillId;
                if (viaRoot > 0)
                {
                    // A shared modifier can itself define its own main skill
                    // while still being triggered by a specific root release.
                    // For the report's primary grouping, put the row into the
                    // release family. The effect row retains both skill ids so
                    // the unresolved modifier can be audited separately.
                    origin = "row_release_root";
                    return viaRoot;
                }
            }
            origin = own.origin;
            return 0;
        }

        SkillFamily Family(int id)
        {
            // Each id is resolved once and then reused, so every later lookup in the same export
            // sees the same family.
            if (m_Families == null) m_Families = new Dictionary<int, SkillFamily>();
            return m_Families.TryGetValue(id, out SkillFamily f) ? f : m_Families[id] = ResolveFamily(id);
        }
        /// <summary>
        /// Unseen skills fall back to the "Skill_&lt;id&gt;" key. A seen skill returns its stored
        /// key, which may be null if no key was ever found.
        /// </summary>
        string NameKey(int id) => !m_Skills.TryGetValue(id, out SkillMeta meta) ? SkillKeyOf(id) : meta.nameKey;

        /// <summary>
        /// A linked level skill is reported only when it was seen in this battle or exists in
        /// config; otherwise 0.
        /// </summary>
        int KnownLinkedLevelSkill(int id)
        {
            int levelId = BattleAnalyticsMetadata.LinkedLevelSkill(id);
            return levelId > 0 && (m_Skills.ContainsKey(levelId) || UnitSkillConfigCategory.AnalyticsExists(levelId)) ? levelId : 0;
        }

        /// <summary>
        /// Returns "localized" when the skill's own key translates, "main_skill_fallback" when only
        /// a different main skill's default key translates, and "key_or_id_fallback" otherwise.
        /// </summary>
        string NameStatus(int id)
        {
            if (BattleAnalyticsMetadata.HasTranslation(NameKey(id))) return "localized";
            int main = Family(id).mainSkillId;
            return main > 0 && main != id && BattleAnalyticsMetadata.HasTranslation(SkillKeyOf(main))
                ? "main_skill_fallback" : "key_or_id_fallback";
        }

        /// <summary>
        /// The main-skill fallback joins the main skill's localized name and the effect id, for
        /// example "Name/1201". The other two cases pass "技能#&lt;id&gt;" as the fallback argument.
        /// </summary>
        string SkillName(int id)
        {
            string key = NameKey(id);
            return NameStatus(id) switch
            {
                "localized" => BattleAnalyticsMetadata.Localized(key, "技能#" + id),
                "main_skill_fallback" => BattleAnalyticsMetadata.Localized(SkillKeyOf(Family(id).mainSkillId), "") + "/" + id,
                _ => BattleAnalyticsMetadata.Localized(key, "技能#" + id)
            };
        }

        /// <summary>
        /// Returns null for non-positive ids. Skills seen in this battle use their stored key;
        /// others use the default "Skill_&lt;id&gt;" key.
        /// </summary>
        string MainSkillName(int mainSkillId)
        {
            if (mainSkillId <= 0) return null;
            string key = m_Skills.ContainsKey(mainSkillId) ? NameKey(mainSkillId) : SkillKeyOf(mainSkillId);
            return BattleAnalyticsMetadata.Localized(key, "技能#" + mainSkillId);
        }

        /// <summary>
        /// Rows without a skill are named by category: normal attacks as "普攻", anything else with
        /// the "未归属技能/" prefix.
        /// </summary>
        string RowSkillName(BattleAnalyticsEvent source)
        {
            if (source.skillId > 0) return SkillName(source.skillId);
            return source.sourceCategory == "normal_attack" ? "普攻" : "未归属技能/" + source.sourceCategory;
        }

        /// <summary>
        /// Runs once. It is allowed after a capture failure, because it checks only the exported
        /// and disposed flags. In that case the end event is dropped, but the summary is still
        /// written with captureComplete false.
        /// </summary>
        public void Export(string legacyLogPath, bool completed)
        {
            if (m_Exported || m_Disposed) return;
            try
            {
                if (!completed) MarkIncomplete("battle_aborted");
                Write(new BattleAnalyticsEvent { eventType = completed ? "battle_end" : "capture_end" });
                FlushPending();
                // Duration is taken from the current frame count, not from frames elapsed since
                // m_StartFrame.
                double duration = BattleHelper.Frame2Time(m_Battle.FrameTimer?.FrameCount ?? 0);
                var owners = new List<object>();
                bool reconciled = true;
                // Compares each legacy owner's damage and cure with the committed row totals. Any
                // mismatch sets statisticsMatchLegacy to false, and each owner's deltas are
                // listed.
                foreach (bool enemy in new[] { false, true })
                {
                    string camp = enemy ? "Enemy" : "Player";
                    foreach (long id in m_Battle.DamageCount.GetUnitList(enemy))
                    {
                        DamageInfo infoValue = enemy
                            ? m_Battle.DamageCount.GetEnemyDamageInfo(id)
                            : m_Battle.DamageCount.GetPlayerDamageInfo(id);
                        if (infoValue == null) continue;
                        // Legacy owners with no committed events still get a row here, so they
                        // appear in the output with zero totals.
                        Row row = GetRow(id, camp, m_Battle.GetUnit(id, false));
                        if (row.unitConfigId == 0) ApplyUnitConfig(row, infoValue.UnitId);
                        // Suffer is not collected per event; it is copied from the final legacy
                        // snapshot.
                        row.totals.suffer = infoValue.Suffer;
                        reconciled &= row.totals.damageReported == infoValue.Damage &&
                            row.totals.effectiveHeal == infoValue.Cure;
                        owners.Add(new Dictionary<string, object>
                        {
                            ["id"] = Id(id), ["camp"] = camp,
                            ["damage"] = infoValue.Damage, ["heal"] = infoValue.Cure,
                            ["suffer"] = infoValue.Suffer,
                            ["damageDelta"] = row.totals.damageReported - infoValue.Damage,
                            ["healDelta"] = row.totals.effectiveHeal - infoValue.Cure
                        });
                    }
                }
                // Per-camp sums of committed damage, used as the denominator for
                // damageShareOfCamp.
                var campTotals = new Dictionary<string, long>();
                foreach (var row in m_Rows.Values)
                {
                    if (!campTotals.ContainsKey(row.camp)) campTotals[row.camp] = 0;
                    campTotals[row.camp] += row.totals.damageReported;
                }
                var rows = new List<object>();
                // Rows are ordered by camp, then by id as an ordinal string, so "10" sorts before
                // "9" but output order is stable between runs.
                foreach (var row in m_Rows.Values.OrderBy(r => r.camp).ThenBy(r => r.id, StringComparer.Ordinal))
                {
                    var skillRows = new List<object>();
                    var mainTotals = new Dictionary<string, BattleAnalyticsTotals>();
                    var mainEffect = new Dictionary<string, List<int>>();
                    // Ordinal key order keeps the skills list and the effect-id order in each main
                    // group stable between runs.
                    foreach (string key in row.skills.Keys.OrderBy(k => k, StringComparer.Ordinal))
                    {
                        BattleAnalyticsEvent source = row.sources[key];
                        BattleAnalyticsTotals totals = row.skills[key];
                        int mainId = RowMainSkill(source, out string origin);
                        skillRows.Add(new Dictionary<string, object>
                        {
                            ["skillId"] = source.skillId, ["rootSkillId"] = source.rootSkillId,
                            ["sourceCategory"] = source.sourceCategory,
                            ["skillName"] = RowSkillName(source),
                            ["mainSkillId"] = mainId, ["mainSkillOrigin"] = origin,
                            ["isUnitAttackSkill"] = m_AttackSkills.ContainsKey(source.skillId),
                            ["totals"] = totals,
                            ["damageShareOfOwner"] = BattleAnalyticsTotals.Ratio(totals.damageReported, row.totals.damageReported)
                        });
                        // Ordinary rows merge by family. Unknown opaque/shared
                        // modifiers stay visible by their effect key instead.
                        string mainKey = mainId > 0 ? "main:" + mainId
                            : source.skillId > 0 ? "skill:" + source.skillId
                            : "category:" + source.sourceCategory;
                        // Several skill buckets can merge into one family total; their effect
                        // skill ids are collected without duplicates in first-seen order.
                        if (!mainTotals.TryGetValue(mainKey, out BattleAnalyticsTotals combined))
                            mainTotals[mainKey] = combined = new BattleAnalyticsTotals();
                        if (!mainEffect.TryGetValue(mainKey, out List<int> effectIds))
                            mainEffect[mainKey] = effectIds = new List<int>();
                        combined.Merge(totals);
                        if (source.skillId > 0 && !effectIds.Contains(source.skillId))
                            effectIds.Add(source.skillId);
                    }
                    var mainRows = new List<object>();
                    // Main groups are listed by damage, highest first, with ties broken by key.
                    foreach (string mainKey in mainTotals.Keys
                        .OrderByDescending(k => mainTotals[k].damageReported)
                        .ThenBy(k => k, StringComparer.Ordinal))
                    {
                        string[] parts = mainKey.Split(':');
                        // Keys have the form "kind:value", so the kind decides whether the value
                        // is parsed as a main skill id, an effect skill id, or read as a category
                        // name.
                        int mainId = parts[0] == "main" ? int.Parse(parts[1]) : 0;
                        int effectId = parts[0] == "skill" ? int.Parse(parts[1]) : 0;
                        string name = mainId > 0 ? MainSkillName(mainId)
                            : effectId > 0 ? SkillName(effectId)
                            : parts[1] == "normal_attack" ? "普攻" : "未归属技能/" + parts[1];
                        mainRows.Add(new Dictionary<string, object>
                        {
                            ["mainSkillId"] = mainId, ["name"] = name,
                            ["grouping"] = parts[0] == "main" ? "main_skill" :
                                parts[0] == "skill" ? "unresolved_effect_skill" : "non_skill",
                            ["effectSkillIds"] = mainEffect[mainKey],
                            ["totals"] = mainTotals[mainKey],
                            ["damageShareOfOwner"] = BattleAnalyticsTotals.Ratio(mainTotals[mainKey].damageReported, row.totals.damageReported)
                        });
                    }
                    // Damage share uses the camp total computed above, and dps and hps divide this
                    // row's totals by the duration.
                    rows.Add(new Dictionary<string, object>
                    {
                        ["ownerId"] = row.id, ["camp"] = row.camp,
                        ["unitConfigId"] = row.unitConfigId, ["name"] = row.name, ["isHero"] = row.isHero,
                        ["totals"] = row.totals,
                        ["damageShareOfCamp"] = BattleAnalyticsTotals.Ratio(row.totals.damageReported, campTotals[row.camp]),
                        ["dps"] = BattleAnalyticsTotals.Ratio(row.totals.damageReported, duration),
                        ["hps"] = BattleAnalyticsTotals.Ratio(row.totals.effectiveHeal, duration),
                        ["skills"] = skillRows,
                        ["mainSkills"] = mainRows
                    });
                }
                var skillDefinitions = new List<object>();
                // Lists every remembered skill in ascending id order. Each one goes through
                // Family, which fills the memo with any remaining families.
                foreach (int id in m_Skills.Keys.OrderBy(k => k))
                {
                    var family = Family(id);
                    skillDefinitions.Add(new Dictionary<string, object>
                    {
                        ["skillId"] = id, ["name"] = SkillName(id), ["nameKey"] = NameKey(id),
                        ["nameStatus"] = NameStatus(id), ["configMainId"] = m_Skills[id].configMainId,
                        ["mainSkillId"] = family.mainSkillId, ["mainSkillName"] = MainSkillName(family.mainSkillId),
                        ["mainSkillOrigin"] = family.origin, ["mainSkillCandidate"] = family.candidate,
                        ["observedRootSkillIds"] = m_Skills[id].observedRoots.OrderBy(r => r).ToList(),
                        ["linkedLevelSkillId"] = KnownLinkedLevelSkill(id),
                        ["attackSkillOfUnits"] = m_AttackSkills.TryGetValue(id, out var units) ? units.OrderBy(u => u).ToList() : new List<int>()
                    });
                }
                // captureComplete requires a completed battle, no dropped events and no incomplete
                // reasons.
                var summary = new Dictionary<string, object>
                {
                    ["schemaVersion"] = 2,
                    ["collectorVersion"] = "4-skill-family",
                    ["metricVersion"] = "legacy-damage-shield-and-hp-v1",
                    ["runId"] = RunId, ["battleId"] = m_Battle.BattleInfo.AnalyticsBattleId,
                    ["battleType"] = m_Battle.BattleType.ToString(), ["seed"] = Id(m_Battle.BattleInfo.Seed),
                    ["battleVersion"] = BattleMgr.FVersion,
                    ["healingMetric"] = "legacy-cure-including-shield-and-revive-v1",
                    ["configVersion"] = "not_recorded",
                    ["wave"] = m_Battle.BattleInfo.Wave, ["statisticsMatchLegacy"] = reconciled,
                    ["reconciliationScope"] = "currently_retained_legacy_rows",
                    ["runKind"] = m_Battle.IsLogic ? "logic" : "presentation",
                    ["isReplay"] = m_Battle.IsReplay,
                    ["aggregationScope"] = "this_run_only_do_not_sum_replays",
                    ["damageShareDenominator"] = "same_camp_all_recorded_owners",
                    ["eventCoverage"] = "legacy_counted_settlements_and_skill_releases; pre_settlement_rejections_are_not_hit_events",
                    ["durationSeconds"] = duration,
                    ["startFrame"] = m_StartFrame,
                    ["completed"] = completed, ["state"] = m_Battle.State.ToString(),
                    ["captureComplete"] = completed && m_Dropped == 0 && m_IncompleteReasons.Count == 0,
                    ["incompleteReasons"] = m_IncompleteReasons,
                    ["droppedEventCount"] = m_Dropped, ["eventCount"] = m_Sequence,
                    ["numericEncoding"] = "IDs:string; amounts:signed-int64; ratios:0..1 or null for zero denominator",
                    ["legacyLogFile"] = legacyLogPath == null ? null : Path.GetFileName(legacyLogPath),
                    ["eventsFile"] = Path.GetFileName(m_Prefix + ".events.jsonl"),
                    ["units"] = m_Units.Values.ToList(), ["owners"] = rows,
                    ["campDamageTotals"] = campTotals,
                    ["legacyReconciliation"] = owners, ["skillDefinitions"] = skillDefinitions,
                    ["mainSkillRule"] = "config MainID first; else graph naming rule (8+ digits: id/10; hero 7-digit HHHHHNM -> HHHHH0N, 9M -> HHHHH90; shapes/components from 9000000 -> HHHHH01; 7-digit < 1100000 and 6-digit component ids -> parent); rule results count only when the root is a skill seen in this battle, in loaded config, or has a localized name; shared buffs fall back to the family of the release root that invoked them",
                    ["limitations"] = new[] {
                        "Special legacy damage without settlement context is unsplitDamage.",
                        "Unknown skill is an explicit bucket; root and effect skill are alternative views.",
                        "Nested HP callbacks are reported as unclassifiedDamageDelta, not guessed as direct damage.",
                        "Suffer is the final legacy snapshot; cast means one SkillDeployer release invocation, not each target or tick.",
                        "mainSkills rolls up the same skill rows by main skill; it is a third view and must not be added to skills or rootSkillId views."
                    }
                };
                // m_Exported is set only after the summary file is written. If writing throws,
                // Dispose will call Export again with completed false.
                File.WriteAllText(m_Prefix + ".summary.json", ETModel.JsonHelper.ToJson(summary));
                m_Exported = true;
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        /// <summary>
        /// Exports an aborted capture if needed, flushes any remaining buffered lines, then marks
        /// the collector disposed. A flush error only sets the failed state.
        /// </summary>
        public void Dispose()
        {
            if (m_Disposed) return;
            if (!m_Exported) Export(null, false);
            try { FlushPending(); }
            catch (Exception e) { Fail(e); }
            m_Disposed = true;
        }

        /// <summary>
        /// One per camp and owner. The skills and sources dictionaries always share the same keys,
        /// since Commit adds to both together.
        /// </summary>
        sealed class Row
        {
            public string id, camp;
            public int unitConfigId;
            public string name;
            public bool isHero;
            public BattleAnalyticsTotals totals = new BattleAnalyticsTotals();
            public readonly Dictionary<string, BattleAnalyticsTotals> skills =
                new Dictionary<string, BattleAnalyticsTotals>();
            public readonly Dictionary<string, BattleAnalyticsEvent> sources =
                new Dictionary<string, BattleAnalyticsEvent>();
        }

        /// <summary>
        /// Accumulated per skill id: the name key, the last positive config main id, and every
        /// distinct root it was committed under.
        /// </summary>
        sealed class SkillMeta
        {
            public string nameKey;
            public int configMainId;
            public readonly HashSet<int> observedRoots = new HashSet<int>();
        }

        /// <summary>
        /// A mainSkillId of 0 means no family was confirmed. candidate keeps the rule's raw result
        /// so the summary can show it.
        /// </summary>
        sealed class SkillFamily
        {
            public int mainSkillId, candidate;
            public string origin;
        }
    }
}
