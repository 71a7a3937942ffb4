/*
 * Runs a hero drill battle. In local presentation mode, per-camp rules from the drill config
 * decide which skills may be released, initial cooldowns, starting HP and buffs. OnEnterBattle
 * checks the config, clears the per-unit state and sets duration and playback speed. The skill and
 * unit hooks then use GetPresentationRule and the three tracking collections to hold back skills
 * until a unit's initial state is applied. OnUpdateTime ends playback at the configured duration
 * and publishes the battle-over event.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public class HeroDrillBattleField : PlayerBattleField
	{
		public HeroDrillItemConfig Config;
		public bool Cancelled;
		public bool Loading;
		public bool LoadFailed;
		public bool Completed;
		public Action Ended;
		public Action MapReady;
		public bool IsLocalPresentation { get; private set; }
		/// <summary>
		/// Maps a skill release id to the fixed time at which its initial cooldown ends.
		/// </summary>
		private readonly Dictionary<long, Fix64> m_InitialCooldowns = new Dictionary<long, Fix64>();
        /// <summary>
        /// Unit ids whose initial HP and buffs are already applied.
        /// </summary>
        private readonly HashSet<long> m_InitializedUnits = new HashSet<long>();
        /// <summary>
        /// Unit ids whose initial state is being applied right now. This blocks re-entry and skill
        /// release during setup.
        /// </summary>
        private readonly HashSet<long> m_PreparingUnits = new HashSet<long>();
		public bool PlaybackReady { get; private set; }
		public float PlaybackSpeed
		{
			get { return 1.55f; }
		}
		public override BattleType BattleType
		{
			get { return BattleType.HeroDrill; }
		}
		public override TeamType TeamType
		{
			get { return (TeamType)101; }
		}
		public override bool AutoPlayerTeam
		{
			get { return false; }
		}
		public override bool NoOuterAttrs
		{
			get { return true; }
		}
		public override bool CloseTacticsSet
		{
			get { return true; }
		}
		protected override void OnEnterBattle()
		{
			base.OnEnterBattle();
			// Outside local presentation, the battle behaves like its base class.
			if (!IsLocalPresentation) return;
			string error;
			if (!HeroDrillPresentationRules.Validate(Config, out error))
				throw new InvalidOperationException("HeroDrillItemConfig " + (Config?.Id ?? 0) + ": " + error);
			// Tracking state is cleared so that a new entry starts with no cooldowns or
			// initialized units.
			m_InitialCooldowns.Clear();
            m_InitializedUnits.Clear();
            m_PreparingUnits.Clear();
			BattleTime = Config.Duration;
			RefreshTimeScale(PlaybackSpeed);
		}

		public DData GetPresentationRule(SubUnit unit)
		{
			// A rule applies only to units of this battle. Player units use SelfRules, enemy units
			// use EnemyRules, and any other camp gets no rule.
			if (!IsLocalPresentation || Config == null || unit == null || unit.BattleField != this) return null;
			return HeroDrillPresentationRules.Match(unit.RealCamp == BattleCamp.Player ? Config.SelfRules : unit.RealCamp == BattleCamp.Enemy ? Config.EnemyRules : null,
				unit.UnitId, unit.UnitData.Slot, unit.IsSummon);
		}
		private bool IsBasicAttack(SkillData skill)
        {
			// A skill counts as the basic attack when the unit's attack type is above 9 and equals
			// the skill id or its main id.
			int atk = skill.Unit.UnitData.UnitAtkType;
            return atk > 9 && (skill.Config.Id == atk || skill.Config.MainID == atk);
        }
        public bool CanReleasePresentationSkill(SkillData skill)
        {
			if (!IsLocalPresentation) return true;
			// In presentation mode, a failed load or a cancel blocks every skill.
			if (LoadFailed || Cancelled || skill == null || skill.Unit == null || skill.Config == null) return false;
			DData rule = GetPresentationRule(skill.Unit);
			// Units without a rule are not restricted. For basic attacks, only the DisableAttack
			// flag matters.
			if (rule == null) return true;
			if (IsBasicAttack(skill)) return !rule.QueryBoolean("DisableAttack");
			if (!HeroDrillPresentationRules.AllowsSkill(rule, skill.Config.Id, skill.Config.MainID)) return false;
			// Skills wait until a unit that has initial HP or buffs has finished being set up.
			if (m_PreparingUnits.Contains(skill.Unit.Id) || HasInitialState(rule) && !m_InitializedUnits.Contains(skill.Unit.Id)) return false;
            Fix64 ready;
            // A skill with a recorded initial cooldown is allowed once fixed time reaches the
            // stored end time.
            return !m_InitialCooldowns.TryGetValue(skill.ReleaseID, out ready) || (Fix64)FrameTimer.FixedTime >= ready;
        }
		public bool HasPresentationInitialState(SubUnit unit) { return HasInitialState(GetPresentationRule(unit)); }
        private static bool HasInitialState(DData rule)
        {
            // A rule has an initial state if it sets InitialHpPercent or has at least one buff.
            return rule != null && (rule.ContainsKey("InitialHpPercent") || (rule.QueryDataArray("Buffs", false)?.Length ?? 0) > 0);
        }
        public void InitializePresentationCooldown(SkillData skill)
		{
			DData rule = GetPresentationRule(skill.Unit);
			// Each release id is set up only once, and basic attacks never get an initial
			// cooldown.
			if (rule == null || !rule.ContainsKey("InitialCooldown") || IsBasicAttack(skill) || m_InitialCooldowns.ContainsKey(skill.ReleaseID)) return;
			m_InitialCooldowns.Add(skill.ReleaseID, FrameTimer.FixedTime + rule.QueryFix64("InitialCooldown"));
			// The skill's own timer is reset to its full cool time, and the stored end time gates
			// it as well.
			skill.ResetTime(skill.CoolTime);
		}
        public void ApplyPresentationInitialState(SubUnit unit)
		{
			DData rule = GetPresentationRule(unit);
			// Skipped if the unit is already initialized or is being prepared.
			if (rule == null || m_InitializedUnits.Contains(unit.Id) || m_PreparingUnits.Contains(unit.Id)) return;
			m_PreparingUnits.Add(unit.Id);
            try
            {
                DData[] buffs = rule.QueryDataArray("Buffs", false);
                if (buffs != null)
                    foreach (DData buff in buffs) AddPresentationBuff(unit, buff);
                if (rule.ContainsKey("InitialHpPercent") && unit.LifeComponent != null)
                {
                    Fix64 percent = rule.QueryFix64("InitialHpPercent");
                    // For example, MaxHp 1000 at 25 gives 250. MaxHp 3 at 10 gives 0.3, which
                    // truncates to 0 and is raised to 1, so a positive percent never sets HP to 0.
                    int hp = (Fix64.New(unit.LifeComponent.MaxHp) * (percent / (Fix64)100)).int_value;
                    if (percent > 0 && hp == 0) hp = 1;
                    unit.LifeComponent.FixHp(hp);
                }
                m_InitializedUnits.Add(unit.Id);
            } catch (System.Exception exception) {
                LoadFailed = true;
                Completed = false;
                FrameTimer.Pause();
                Log.Error(exception);
            }
            finally { m_PreparingUnits.Remove(unit.Id); }
		}
		private void AddPresentationBuff(SubUnit unit, DData rule)
		{
			UnitBuffConfig source = UnitBuffConfigCategory.Instance.Get(rule.QueryInt("BuffId"));
			// Buff 配置是全局单例，不能原地覆盖基础值；这里只为本次挂载创建临时配置副本。
			DData copy = new DData(source.GetReadOnlyData());
			foreach (string key in rule.Keys)
			{
				// The id keys choose the buff and are not copied into the config. Duration is
				// stored as LastTime.
				if (key == "BuffId" || key == "BuffIID") continue;
				copy.Set(key == "Duration" ? "LastTime" : key, rule[key]);
			}
			UnitBuffConfig config = new UnitBuffConfig();
			config.Import(copy);
			// An explicit BuffIID must not clash with an existing buff on the unit; otherwise a
			// fresh id is generated.
			long buffId = rule.ContainsKey("BuffIID") ? rule.QueryLong("BuffIID") : IDGenerater.Get();
			if (unit.BuffComponent.ExistBuff(buffId)) throw new InvalidOperationException("演习初始 BuffIID 与已有 Buff 冲突: " + buffId);
			BuffData buff = BuffData.Create(config, unit.BuffComponent);
			buff.SetUnit(unit, unit, buffId);
			// Rule values are set again on the created buff instance after creation.
			if (rule.ContainsKey("Value")) buff.Value = rule.QueryFix64("Value");
			if (rule.ContainsKey("Duration")) buff.LastTime = rule.QueryFix64("Duration");
			if (rule.ContainsKey("CheckTime")) buff.CheckTime = rule.QueryFix64("CheckTime");
			if (rule.ContainsKey("DelayTime")) buff.DelayTime = rule.QueryFix64("DelayTime");
			if (rule.ContainsKey("MaxCount")) buff.MaxCount = rule.QueryInt("MaxCount");
			if (rule.ContainsKey("OnceCount")) buff.OnceCount = rule.QueryInt("OnceCount");
			unit.BuffComponent.AddBuff(buff);
		}
		protected override void OnUpdateTime()
		{
			if (!IsLocalPresentation)
			{
				base.OnUpdateTime();
				return;
			}
			if (LoadFailed || Cancelled) return;
			// When the configured duration is reached, playback counts as completed only if
			// PlaybackReady is set. Otherwise it is marked as a failed load.
			if (FrameTimer.FixedTime >= Config.Duration)
			{
				Completed = PlaybackReady;
				if (!PlaybackReady) LoadFailed = true;
				MsgManager.Publish("BattleOverEvent", false, false);
			}
		}
	}
}
