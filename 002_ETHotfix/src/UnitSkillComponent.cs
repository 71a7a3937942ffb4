/*
 * Builds and drives the skill set of one battle unit. When the battle starts, or at once if the
 * unit joins a battle already running, RefreshSkill fills m_SkillDatas from castle shape slots,
 * engram forge slots, the unit's skill-id table and its behaviour ids, and picks the main, throne
 * and holy item skills as entries are added. On each battle frame outside the Main battle type,
 * CheckSkills re-times and auto-releases timed skills, while castle shape skills rotate through
 * slots on a pass-time counter and engram forge skills spend energy in steps of 50. Event-driven
 * skills are indexed in m_RefSkills under a trigger key that points to positions in m_SkillDatas,
 * and the two OnTriggerSkill overloads look these keys up to deploy dependent skills.
 */
using ETModel;
using System.Collections.Generic;
using System;

namespace ETHotfix
{
	/// <summary>
	/// 技能组件
	/// </summary>
	[HideInHierarchy]
	public class UnitSkillComponent : BattleComponent
	{
		/// <summary>
		/// Owning unit, resolved from the parent BasicUnit in OnAwake; OnDisposed clears it only
		/// after unlinking the unit's SkillComponent back-reference.
		/// </summary>
		private SubUnit m_Unit;
		/// <summary>
		/// Set only after OnStartBattle has run RefreshSkill on a living unit; frame updates and
		/// every release path return early while it is false.
		/// </summary>
		private bool m_IsInit;
		/// <summary>
		/// Starts true for heroes, non-boss monsters and normal castles; RefreshSkill narrows it
		/// further to units that ended up with a main skill, and RefreshSkillFill does nothing
		/// while it is false.
		/// </summary>
		private bool m_IsShow;
		/// <summary>
		/// Maps a trigger key to positions in m_SkillDatas. The key is the trigger type plus 10000
		/// times the referenced skill's MainID, so trigger 5 on skill 2001 gives 20010005; a key
		/// holding only the trigger type is what the target-only OnTriggerSkill overload reads.
		/// </summary>
		private Dictionary<long, IntArray> m_RefSkills;
		/// <summary>
		/// Set when the chosen main skill has the Active release type; ExistActive also requires
		/// MainSkill to be non-null, so clearing the main skill switches it off.
		/// </summary>
		private bool m_ExistActive;
		/// <summary>
		/// Set when the holy item behaviour's config has a CoolTime above zero, which enables holy
		/// progress refresh in RefreshSkillFill.
		/// </summary>
		private bool m_HasHolyItemSkillCoolDown;
		/// <summary>
		/// First added skill that qualifies in AfterAddSkill; once set, later skills do not replace
		/// it until RemoveSkillByIndex clears it.
		/// </summary>
		private SkillData m_MainSkill;
		private SkillData m_HolyItemSkill;
		/// <summary>
		/// Grows by 0.2 per RefreshEngramForgeSkillTime call; each full
		/// CommonConfig.EngramForgeTimeInteval in it converts to 5 energy, and the remainder
		/// carries over.
		/// </summary>
		private Fix64 m_EngramForgeEnergyTime;
		/// <summary>
		/// Set to CommonConfig.EngramForgePublicCd after a successful engram release and reduced by
		/// 0.2 per time refresh; any value above zero blocks CheckEngramForgeSkill.
		/// </summary>
		private Fix64 m_EngramForgePublicCd;
		/// <summary>
		/// One entry per engram slot up to the map's upper limit, null for empty or invalid slots,
		/// so EngramForgeSkillIndex addresses it directly.
		/// </summary>
		private List<SkillData> m_EngramForgeSkills;
		/// <summary>
		/// Kept index-aligned with m_EngramForgeSkills, so the child released after a main engram
		/// skill is the one in the same slot.
		/// </summary>
		private List<SkillData> m_EngramForgeChildSkills;
		/// <summary>
		/// One entry per shape slot, null where the slot has no usable skill; ShapeSkillIndex walks
		/// it in a circle.
		/// </summary>
		private List<SkillData> m_CastleSkill;
		/// <summary>
		/// 技能数据
		/// </summary>
		private List<SkillData> m_SkillDatas;
		/// <summary>
		/// 正在行动的单位数量， 5主动技能时应该暂停战斗
		/// </summary>
		public int InSkillCount { get; set; } = 0;
		/// <summary>
		/// 是否存在主动技能
		/// </summary>
		public bool ExistActive { get { return this.MainSkill != null && m_ExistActive; } }
		/// <summary>
		/// 是否为召唤师
		/// </summary>
		public bool ExistSummon { get { return this.MainSkill != null && this.MainSkill.Config != null && this.MainSkill.Config.SkillType == SkillType.Summon; } }
		/// <summary>
		/// 是否存在主技能
		/// </summary>
		public bool ExistMain { get { return m_MainSkill != null && !m_MainSkill.IsDisposed; } }
		/// <summary>
		/// 是否存在圣物冷却技能
		/// </summary>
		public bool ExistHolyItemSkillCoolDown { get { return m_HolyItemSkill != null && !m_HolyItemSkill.IsDisposed && m_HasHolyItemSkillCoolDown; } }
		/// <summary>
		/// 圣物技能是否存在
		/// </summary>
		public bool HasHolyItemSkill { get { return m_HolyItemSkill != null && !m_HolyItemSkill.IsDisposed; } }
		/// <summary>
		/// 主技能
		/// </summary>
		public SkillData MainSkill { get { return m_MainSkill; } }
		/// <summary>
		/// 圣物技能
		/// </summary>
		public SkillData HolyItemSkill { get { return m_HolyItemSkill; } }
		/// <summary>
		/// Skill whose MainID equals the skill in the unit's throne config; it is found in
		/// AfterAddSkill and cleared when that skill is removed.
		/// </summary>
		public SkillData ThroneSkill { get; private set; }
		
		/// <summary>
		/// 变换时间
		/// </summary>
		public Fix64 ShapeInitTime { get; private set; }
		/// <summary>
		/// 变换时间总长
		/// </summary>
		public Fix64 ShapePassTime { get; private set; }
		/// <summary>
		/// 当前技能下标
		/// </summary>
		public int ShapeSkillIndex { get; private set; }
		/// <summary>
		/// 间隔是否存在
		/// </summary>
		public bool ExistShapeSkill { get; private set; }
		/// <summary>
		/// 刻印技能能量
		/// </summary>
		public int EngramForgeSkillEnergy { get; private set; }
		/// <summary>
		/// 刻印技能下标
		/// </summary>
		public int EngramForgeSkillIndex { get; private set; }
		/// <summary>
		/// 是否存在刻印技能
		/// </summary>
		public bool ExistEngramForgeSkill { get; private set; }
		/// <summary>
		/// 基地技能
		/// </summary>
		public List<SkillData> CastleSkill { get { return m_CastleSkill; } }
		/// <summary>
		/// 技能数据
		/// </summary>
		public List<SkillData> SkillDatas { get { return m_SkillDatas; } }
		
		protected override void OnAwake()
		{
			// The cast assumes the parent's unit is a SubUnit; the component then registers itself
			// on that unit so other code reaches it through SkillComponent.
			this.m_Unit = this.GetParent<BasicUnit>().Unit as SubUnit;
			this.m_Unit.SkillComponent = this;

			m_IsInit = false;
			// Only heroes, non-boss monsters and normal castles start with a visible skill
			// display; RefreshSkill later also requires a main skill.
			m_IsShow = m_Unit.RefData.IsHero ||
				(m_Unit.UnitData.IsMonster && !m_Unit.IsBoss) ||
				m_Unit.UnitData.IsNormalCastle;
			m_ExistActive = false;
			m_MainSkill = null;
			ThroneSkill = null;
			ShapePassTime = Fix64.zero;
			ShapeSkillIndex = 0;
			ExistShapeSkill = false;
			EngramForgeSkillEnergy = 0;
			EngramForgeSkillIndex = 0;
			ExistEngramForgeSkill = false;
			m_EngramForgeEnergyTime = Fix64.zero;
			m_EngramForgePublicCd = Fix64.zero;
			m_CastleSkill = null;
			m_EngramForgeSkills = null;
			m_EngramForgeChildSkills = null;

			// In the Main battle type, or before the field is in battle, skill setup waits for the
			// StartBattle message; a unit created while a battle is already running sets up at
			// once.
			if (this.m_Unit.BattleType == BattleType.Main || !this.m_Unit.BattleField.InBattle)
			{
				this.Subscribe("StartBattle", OnStartBattle, true);
			}
			else
			{
				OnStartBattle();
			}
			// Only non-Main battles drive skills from the field's frame timer; OnDisposed removes
			// the same handler under the same condition.
			if (this.m_Unit.BattleType != BattleType.Main)
				this.m_Unit.BattleField.FrameTimer.BattleFrameUpdate += OnBattleUpdate;
		}

		protected override void OnDisposed()
		{
			// Unhooked first so no frame update reaches a component whose skill list is being
			// released below.
			if (this.m_Unit.BattleType != BattleType.Main)
				this.m_Unit.BattleField.FrameTimer.BattleFrameUpdate -= OnBattleUpdate;
			base.OnDisposed();
			// Each SkillData releases its counter before the list goes back to the pool; null
			// slots left by RemoveSkillByIndex are skipped by the null-conditional call.
			if (m_SkillDatas != null)
			{
				for (int i = 0; i < m_SkillDatas.Count; i++)
				{
					m_SkillDatas[i]?.ReleaseCounter();
				}
				Pools.Release(m_SkillDatas);
				m_SkillDatas = null;
			}

			// The index arrays are disposed before the map is dropped, because they are created
			// separately from the pooled skill list.
			if (m_RefSkills != null)
			{
				m_RefSkills.Foreach((key, value) => 
				{
					value.Dispose();
				});
				m_RefSkills = null;
			}

			this.InSkillCount = 0;
			m_IsInit = false;
			m_MainSkill = null;
			ThroneSkill = null;
			m_CastleSkill = null;
			m_EngramForgeSkills = null;
			m_EngramForgeChildSkills = null;

			// Must run before m_Unit is nulled on the next line, since the unit is reached through
			// that field.
			this.m_Unit.SkillComponent = null;
			m_Unit = null;
		}

		/// <summary>
		/// Removes every skill except those flagged IsDieTrigger, so death-triggered skills can
		/// still fire while the unit is going away; RemoveSkillByIndex nulls slots rather than
		/// shrinking the list, so the loop index and the positions stored in m_RefSkills stay
		/// valid.
		/// </summary>
		public void PreDispose()
		{
			if (m_SkillDatas != null)
			{
				for (int i = 0; i < m_SkillDatas.Count; i++)
				{
					if (m_SkillDatas[i] != null && !m_SkillDatas[i].IsDieTrigger)
					{
						RemoveSkillByIndex(i);
					}
				}
				m_CastleSkill = null;
			}
		}

        /// <summary>
        /// Per-frame driver: no work outside battle, before setup, while the unit runs custom AI or
        /// while it is disabled; otherwise it re-times and releases skills, then refreshes the
        /// display.
        /// </summary>
        public void OnBattleUpdate()
		{
			if (!this.m_Unit.BattleField.InBattle)
				return;
			if (!m_IsInit || m_Unit.InCustomAI || !m_Unit.Enable)
				return;
			CheckSkills(true);
			RefreshSkillFill(false);
		}

		/// <summary>
		/// Walks every live skill and releases the ones whose check passes. With update true, each
		/// skill's timer is refreshed first; OnBattleUpdate passes true.
		/// </summary>
		public void CheckSkills(bool update)
		{
			// Cooldown passing is blocked entirely when the battle data sets CantCooldown, when
			// the unit has no buff component, or when a buff sets UnableSkillPass.
			bool allowSkill = m_Unit.UnitData.BattleData.CantCooldown == 0 && m_Unit.BuffComponent != null && !m_Unit.BuffComponent.UnableSkillPass;
			if (m_SkillDatas != null && allowSkill)
			{
				// Length is read once, so skills added while releasing others are not visited
				// until the next call.
				for (int i = 0, length = m_SkillDatas.Count; i < length; i++)
				{
					var skillData = m_SkillDatas[i];
					if (skillData != null && !skillData.IsDisposed)
					{
						// A skill missing from the unit's skill-count table is always eligible;
						// one that is listed needs a count above zero, so a count set to 0
						// suspends it without removing it.
						if (!(m_Unit?.BattleData?.Skills?.ContainsKey(skillData.SkillID) == true) || m_Unit.BattleData.Skills[skillData.SkillID] > 0)
						{
							if (update)
								skillData.RefreshTime();
							var isMainSkill = skillData == m_MainSkill;
							//主动技能只在第一次点击后刷新(免疫ExistActive屏蔽)
							if ((!ExistActive || !isMainSkill) && skillData.Config.SkillReleaseType < SkillReleaseType.ShapeSkill && skillData.CheckSkill(true))
							{
								// Only release types below ShapeSkill are auto-released here;
								// shape skills go through the castle rotation instead.
								skillData.ReleaseSkill();

								// A one-shot main skill hides the skill display after its first
								// release.
								if (isMainSkill && (skillData.IsOnce || skillData.Config.SkillSubType == SkillSubType.Once))
								{
									ShowSkill(false);
								}
							}
							// A release can dispose this component, for example through the unit's
							// death, so the loop stops instead of reading cleared fields.
							if (this.IsDisposed)
								return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs on StartBattle or straight from OnAwake. A hero drill field with a prepared initial
		/// state first readies the buff component; a dead unit returns before RefreshSkill, so
		/// m_IsInit stays false and frame updates do nothing.
		/// </summary>
		private void OnStartBattle()
		{
			var heroDrill = this.BattleField as HeroDrillBattleField;
			if (heroDrill != null && heroDrill.HasPresentationInitialState(m_Unit))
				m_Unit.BuffComponent?.PrepareHeroDrill();
			if (m_Unit.IsDie)
				return;
			RefreshSkill();
			m_IsInit = true;
		}

		/// <summary>
		/// Returns the starting charge of the first qualifying skill in the table as a percent:
		/// StartTime 3 with CoolTime 12 gives 3 / 12 * 100 = 25. It returns 0 when the table is
		/// null or no entry qualifies.
		/// </summary>
		public Fix64 GetMainSkill()
		{
			if (m_Unit.UnitData.BattleData.Skills != null)
			{
				foreach (var item in m_Unit.UnitData.BattleData.Skills)
				{
					if (item.Value > 0)
					{
						var skillConfig = UnitSkillConfigCategory.Instance.GetSkill(item.Key);
						if (skillConfig != null && CheckSkillRequire(skillConfig))
						{
							return skillConfig.StartTime / skillConfig.CoolTime * 100;
						}
					}
				}
			}
			return (Fix64)0;
		}

		/// <summary>
		/// Looks up which behaviour is the holy item skill for the unit's current holy level and
		/// returns that behaviour's CoolTime, or 0 when none matches.
		/// </summary>
		public Fix64 GetHolyCoolTime()
		{
			if (m_Unit.UnitData.BattleData.Behaves != null)
			{
				// -1 is used when the unit or its data is missing; GetSkillForLevel then receives
				// that level.
				var level = m_Unit?.UnitData?.TeamData?.GetHolyItemLevel(m_Unit.UnitId) ?? -1;
				var holySkillKey = HolyItemConfigCategory.Instance.GetSkillForLevel(m_Unit.UnitId, level);
				var list = m_Unit.UnitData.BattleData.Behaves;
				for (int i = 0; i < list.Count; i++)
				{
					var behaveId = list[i];
					var skillConfig = BehaviourComponent.Instance.ExportSkillConfig(behaveId);
					if (skillConfig != null && skillConfig.SkillType != SkillType.Desc && skillConfig.RefTriggerType != RefTriggerType.Update && behaveId.Equals(holySkillKey))
					{
						return skillConfig.CoolTime;
					}
				}
			}
			return (Fix64)0;
		}

		/// <summary>
		/// Order matters: shape and engram slots are added first, then table skills, then
		/// behaviours. Because AddSkillData rejects a second skill with the same MainID, the
		/// earlier sources win any duplicate.
		/// </summary>
		private void RefreshSkill()
		{
			InitShapeSkills();
			InitEngramForgeSkills();

			//通过万能表添加技能
			if (m_Unit.BattleData.Skills != null)
			{
				// Entries with a count of zero or below are skipped, matching the count rule in
				// CheckSkills.
				m_Unit.BattleData.Skills.Foreach((key, value) => 
				{
					if (value <= 0)
						return false;
					var skillConfig = UnitSkillConfigCategory.Instance.GetSkill(key);
					if (skillConfig == null)
					{
						Log.Error($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(m_Unit.UnitId)} 配置了不存在的技能ID: {key}");
						return false;
					}
					// A config with no skill type, no impact effects, no behaviour id, and a
					// trigger other than Buff or SummonSkill is not added.
					if (skillConfig.SkillType == SkillType.None && skillConfig.ImpactEffects.Length == 0 && string.IsNullOrEmpty(skillConfig.BehaviorId) && skillConfig.RefTriggerType != RefTriggerType.Buff && skillConfig.RefTriggerType != RefTriggerType.SummonSkill)
					{
						return false;
					}
					if (!CheckSkillRequire(skillConfig))
						return false;

					var skillData = AddSkillData(skillConfig);
					AfterAddSkill(skillData);

					return false;
				});
			}

			// The holy display is hidden first; it is shown again below only for a holy skill with
			// a cooldown and a known level.
			ShowHolyItemSkill(false);

			if (m_Unit.UnitData.BattleData.Behaves != null)
			{
				var level = m_Unit?.UnitData?.TeamData.GetHolyItemLevel(m_Unit.UnitId) ?? -1;
				var holySkillKey = HolyItemConfigCategory.Instance.GetSkillForLevel(m_Unit.UnitId, level);
				var list = m_Unit.UnitData.BattleData.Behaves;
				for (int i = 0; i < list.Count; i++)
				{
					var behaveId = list[i];
					var skillConfig = BehaviourComponent.Instance.ExportSkillConfig(behaveId);
					// Shape skills are left out here because InitShapeSkills already placed them
					// in their slots.
					if (skillConfig != null && CheckSkillRequire(skillConfig) && skillConfig.SkillReleaseType != SkillReleaseType.ShapeSkill)
					{
						var skillData = AddSkillData(skillConfig);
						AfterAddSkill(skillData);
						// A behaviour counts as the holy item skill if it matches the key for the
						// current level or its config sets IsHolySkill.
						var isHoly = behaveId.Equals(holySkillKey) || skillConfig.Other.QueryBoolean("IsHolySkill");
						if (isHoly)
						{
							m_HolyItemSkill = skillData;
							if (skillConfig.CoolTime > 0)
							{
								m_HasHolyItemSkillCoolDown = true;
								// A level of -1 keeps the holy display hidden even though the
								// cooldown flag is set.
								if (level != -1) //被动和0级, 不显示圣物技能
									ShowHolyItemSkill(true);
							}
						}
					}
				}
			}

			// The display stays on only if a main skill survived setup, and it is shown only while
			// the field is in battle.
			m_IsShow = m_IsShow && this.ExistMain;
			ShowSkill(m_IsShow && m_Unit.BattleField.InBattle);
			RefreshSkillFill(true);
		}

		/// <summary>
		/// Gatekeeper for adding any skill: unlock state, description-only and Update-trigger
		/// configs, PvP-only use, army side, attack type and an optional level floor. Castle and
		/// engram callers pass ignorePvpOnly so PvP-only skills still take their slot and are
		/// refused later, at release time.
		/// </summary>
		private bool CheckSkillRequire(UnitSkillConfig config, bool ignorePvpOnly = false)
		{
			//检查解锁
			if (!m_Unit.BattleData.IsSkillAvailable(config.Id))
				return false;
			//被动显示为仅说明
			if (config.SkillType == SkillType.Desc)
				return false;
			//update类型技能为状态抗性, 不用显示且无法驱散
			if (config.RefTriggerType == RefTriggerType.Update)
				return false;
			// PvP-only skills are rejected outside PvP unless the caller asked to ignore that
			// rule.
			if (!ignorePvpOnly && IsPvpOnlySkillDisabled(config))
				return false;
			//构建适用生成技能
			if (config.SkillSite == SkillSite.MainArmy && m_Unit.UnitData.IsChildArmy)
				return false;
			//卫星适用生成技能
			if (config.SkillSite == SkillSite.ChildArmy && m_Unit.UnitData.IsMainArmy)
				return false;
			//仅主阵营适用
			if (config.Other.QueryBoolean("OnlyMainArmy") && m_Unit.UnitData.IsChildArmy)
				return false;
			//物理
			if (config.Other.QueryBoolean("IsPhysics") && m_Unit.UnitData.AtkType != AtkType.physic)
				return false;
			//魔法
			if (config.Other.QueryBoolean("IsMagic") && m_Unit.UnitData.AtkType != AtkType.magic)
				return false;
			//有时候的额外等级限制
			var availableLv = config.Other.QueryInt("AvailableLv");
			// An AvailableLv of 0 or less means no extra level gate; with 30 configured, a
			// level-29 unit is rejected.
			if (availableLv > 0 && m_Unit.Level < availableLv)
				return false;
			return true;
		}

		/// <summary>
		/// True only when the config is flagged IsPvP and the current field is not a PvP battle; a
		/// null config counts as not disabled.
		/// </summary>
		private bool IsPvpOnlySkillDisabled(UnitSkillConfig config)
		{
			return config != null &&
					!BattleField.IsPvP &&
					config.Other.QueryBoolean("IsPvP");
        }

		/// <summary>
		/// Used by the shape rotation to hold or skip slots whose skill is PvP-only outside PvP; a
		/// null skill counts as not disabled.
		/// </summary>
		public bool IsShapeSkillDisabled(SkillData skillData)
		{
			return skillData != null && IsPvpOnlySkillDisabled(skillData.Config);
		}

		/// <summary>
		/// 添加技能之后
		/// </summary>
		/// <param name="skillData"></param>
		private void AfterAddSkill(SkillData skillData)
		{
			// Main skill choice: the first Active skill wins and marks the unit as having an
			// active skill; otherwise a MainPassive skill or a NormalAtk skill that is not the
			// unit's default attack becomes main. A skill added later does not replace an existing
			// main skill.
			if (skillData == null)
				return;
			
			//除开自定义技能, 所有主动技能与被动技能appear. 默认被动技能(攻击)与被动技能都能显示
			if (m_MainSkill == null)
			{
				if (skillData.Config.SkillReleaseType == SkillReleaseType.Active)
					{ m_MainSkill = skillData; m_ExistActive = true; }
				else if (skillData.Config.SkillReleaseType == SkillReleaseType.MainPassive || (skillData.Config.SkillReleaseType == SkillReleaseType.NormalAtk && skillData.Config.Id != m_Unit.UnitData.UnitAtkType))
					m_MainSkill = skillData;
			}
			if (ThroneSkill == null)
			{
				// The throne is looked up again for each added skill until a match is found; units
				// without a throne config never get a ThroneSkill.
				var throne = m_Unit.UnitData.GetThrone();
				if (throne?.Config() != null && throne.Config().Skill == skillData.Config.MainID)
					ThroneSkill = skillData;
			}
		}

		/// <summary>
		/// An id missing from the skill config table is treated as a behaviour: its key is resolved
		/// and added through AddBehave.
		/// </summary>
		public SkillData AddSkillData(int skillId)
		{
			var config = UnitSkillConfigCategory.Instance.Get(skillId);
			if (config == null)
			{
				string id = UnitSkillConfigCategory.Instance.GetSkillKey(skillId);
				return this.AddBehave(id);
			}
			return AddSkillData(config);
		}

		/// <summary>
		/// 添加行为番
		/// </summary>
		/// <param name="behaveId"></param>
		/// <returns></returns>
		public SkillData AddBehave(string behaveId)
		{
			// The behaviour's exported config is added first, then every extra behaviour listed in
			// its BehaveInfo is added recursively; only the first SkillData is returned, and the
			// extras are reachable through the skill list.
			var skillConfig = BehaviourComponent.Instance?.ExportSkillConfig(behaveId);
			var skillData = AddSkillData(skillConfig);
			var npData = BehaviourComponent.Instance?.GetBehaveData(behaveId);
			if (npData != null)
			{
				var args = npData.args as BehaveInfo;
				if (args?.ExtBehaveIds != null && args.ExtBehaveIds.Count > 0)
				{
					for (int i = 0; i < args.ExtBehaveIds.Count; i++)
						AddBehave(args.ExtBehaveIds[i]);
				}
			}
			return skillData;
		}
		
		/// <summary>
		/// Returns null for a null config, a battle-kind mismatch or a MainID already present;
		/// otherwise it creates the SkillData, appends it and registers its triggers.
		/// </summary>
		public SkillData AddSkillData(UnitSkillConfig config)
		{
			if (config == null)
				return null;

			// BattleKindLimit 0 means any battle kind; a negative value is treated as kind 0, so
			// -1 restricts the skill to BattleKind 0, and a positive value must match the field's
			// kind exactly.
			int kindLimit = config.Other.QueryInt("BattleKindLimit");
			if (kindLimit != 0)
			{
				if (kindLimit < 0)
					kindLimit = 0;
				if ((int)m_Unit.BattleField.BattleKind != kindLimit)
					return null;
			}
			// The duplicate check runs only once the list exists; the first skill creates the
			// pooled list.
			if (m_SkillDatas == null)
				m_SkillDatas = Pools.GetList<SkillData>();
			else if (GetSkillData(config.MainID) != null)
				return null;
			var skillData = SkillData.Create(m_Unit, this);
			// The config is swapped for the version SkillHelper resolves for this unit's data
			// before the SkillData reads it, while the duplicate check above used the incoming
			// config's MainID.
			config = SingleComponent<SkillHelper>.Instance.GetSkillConfig(m_Unit.UnitData, config);
			skillData.RefreshData(config);
			RestoreSummonUnits(skillData);
			if (skillData.IsMainSkill)
				this.BattleField.MsgManager.Publish("AfterAddSkill", skillData);
			// Must be appended before the trigger registration below, because AddRefTrigger stores
			// m_SkillDatas.Count - 1 as this skill's position.
			m_SkillDatas.Add(skillData);

			int refTrigger = (int)config.RefTriggerType;
			if (refTrigger > 0)
			{
				AddRefTrigger(skillData, config.RefSkill, refTrigger);
				// An extra RefSkill array registers the same skill under more referenced skills
				// with the same trigger type.
				var refSkills = config.Other.QueryIntArray("RefSkill");
				if (refSkills != null && refSkills.Length > 0)
				{
					for (int i = 0; i < refSkills.Length; i++)
					{
						AddRefTrigger(skillData, refSkills[i], refTrigger);
					}
				}
			}
			return skillData;
		}

		/// <summary>
		/// After the unit has died at least once, living summons that name this unit as master are
		/// reattached to the skill, or relative skill, whose MainID matches their MasterSkill; ids
		/// already present are not added twice.
		/// </summary>
		private void RestoreSummonUnits(SkillData skillData)
		{
			if (skillData?.Config == null || m_Unit.DieCount <= 0)
				return;

			var summonIds = m_Unit.GetLiveSummonIds();
			if (summonIds == null || summonIds.Length <= 0)
				return;

			long masterId = m_Unit.Id;
			for (int i = 0; i < summonIds.Length; i++)
			{
				var summonUnit = BattleField.GetUnit(summonIds[i]);
				if (summonUnit?.UnitData == null || summonUnit.UnitData.MasterID != masterId)
					continue;

				var owner = GetSummonOwner(skillData, summonUnit.UnitData.MasterSkill);
				if (owner == null)
					continue;

				if (owner.SummonUnit == null)
					owner.SummonUnit = LongArray.Create();
				if (!owner.SummonUnit.Contains(summonUnit.Id))
					owner.SummonUnit.Add(summonUnit.Id);
			}
		}

		/// <summary>
		/// Checks the skill itself, then RelativeSkill, then RelativeSkill2, and returns the first
		/// whose MainID equals masterSkill; a masterSkill of 0 or below matches nothing.
		/// </summary>
		private static SkillData GetSummonOwner(SkillData skillData, int masterSkill)
		{
			if (masterSkill <= 0)
				return null;

			if (skillData.Config.MainID == masterSkill)
				return skillData;
			if (skillData.RelativeSkill?.Config != null && skillData.RelativeSkill.Config.MainID == masterSkill)
				return skillData.RelativeSkill;
			if (skillData.RelativeSkill2?.Config != null && skillData.RelativeSkill2.Config.MainID == masterSkill)
				return skillData.RelativeSkill2;
			return null;
		}

		/// <summary>
		/// Registers the newest skill under a trigger key. A refSkill of 0 (or a negative value
		/// other than -1) leaves the key as the bare trigger type; -1 uses the unit id, so UnitId
		/// 37 with trigger 5 gives (37 * 100 + 1) * 10000 + 5 = 37010005.
		/// </summary>
		private void AddRefTrigger(SkillData skillData, int refSkill, int refTrigger)
		{
			if (refTrigger > 0)
			{
				if (m_RefSkills == null)
					m_RefSkills = new Dictionary<long, IntArray>();
				
				//+10000 与组合技 equipRefSkill
				long key = refTrigger;
				if (refSkill > 0)
					key += refSkill * 10000L;
				//不配置refSkill表示包含自身的其他技能
				else if(refSkill == -1)
					key += (m_Unit.UnitId * 100 + 1) * 10000L;
				
				// Each key gets its own index array on first use, so one trigger can fire several
				// skills.
				if (!m_RefSkills.ContainsKey(key))
					m_RefSkills[key] = IntArray.Create(16, true);
				//引用这样没问题, 因为不会移除
				m_RefSkills[key].Add(m_SkillDatas.Count - 1);
			}
		}
		
		/// <summary>
		/// 根据技能ID移除技能
		/// </summary>
		/// <param name="skillID"></param>
		public void RemoveSkill(int skillID)
		{
			if (m_SkillDatas == null)
				return;
			for (int i = 0; i < m_SkillDatas.Count; i++)
			{
				if (m_SkillDatas[i] != null && m_SkillDatas[i].Config.MainID == skillID)
				{
					RemoveSkillByIndex(i);
					return;
				}
			}
		}

		/// <summary>
		/// Clears every role the skill holds, then nulls its slot instead of removing it, so
		/// positions stored in m_RefSkills still point at the right entries; an index at or beyond
		/// Count is ignored.
		/// </summary>
		private void RemoveSkillByIndex(int index)
		{
			if (m_SkillDatas == null || m_SkillDatas.Count <= index)
				return;
			m_SkillDatas[index].ReleaseCounter();
			// Clearing the main skill also turns ExistActive and ExistMain false, because both
			// check the main skill.
			if (m_MainSkill == m_SkillDatas[index])
				m_MainSkill = null;
			if (ThroneSkill == m_SkillDatas[index])
				ThroneSkill = null;
			if (m_CastleSkill?.Contains(m_SkillDatas[index]) == true)
				m_CastleSkill.Remove(m_SkillDatas[index]);
			if (m_EngramForgeSkills?.Contains(m_SkillDatas[index]) == true)
				m_EngramForgeSkills.Remove(m_SkillDatas[index]);
			if (m_EngramForgeChildSkills?.Contains(m_SkillDatas[index]) == true)
				m_EngramForgeChildSkills.Remove(m_SkillDatas[index]);
			m_SkillDatas[index] = null;
		}

		/// <summary>
		/// 刷新技能进度
		/// </summary>
		/// <param name="isInit"></param>
		private void RefreshSkillFill(bool isInit)
		{
			// Skipped unless the display is enabled and a main skill exists. An active main skill
			// goes through the mana path; otherwise its CD percent is shown directly, animated
			// except on the first fill.
			if (!m_IsShow || !this.ExistMain)
				return;
			
			if (m_ExistActive)
			{
				this.RefreshActiveSkillMana(isInit);
			}
			else
			{
				RefreshProgress(this.MainSkill.CDPercent, !isInit);
			}
			if (this.ExistHolyItemSkillCoolDown)
			{
				this.RefreshHolyItemSkillProgress(this.HolyItemSkill.CDPercent);
			}
		}

		/// <summary>
		/// 刷新主动技能法力值
		/// </summary>
		private void RefreshActiveSkillMana(bool isInit)
		{
			// When an active main skill is fully charged (CDPercent of at least 1), enemy or
			// right-side units, or any unit while the UnitSkill tactic is set, auto-release it;
			// the initial fill never releases.
			if (!isInit && m_MainSkill.CDPercent >= Fix64.one)
			{
				if (m_Unit.IsEnemy || m_Unit.IsRight || m_Unit.BattleField.BattleInfo.GetTacticsSet(TacticsSet.UnitSkill))
				{
                    ReleaseSkill(true, true);
				}
			}

			// The release above can clear the main skill or dispose the component, so both are
			// checked again before the progress refresh.
			if (m_MainSkill == null || this.IsDisposed)
				return;

			RefreshProgress(m_MainSkill.CDPercent, !isInit);
		}

		/// <summary>
		/// 放主动的技能, 自动或点击
		/// </summary>
		/// <param name="isAuto"></param>
		/// <returns></returns>
		public bool ReleaseSkill(bool isAuto, bool isInvoke = true)
		{
			// Refuses outside battle, before setup, without an active main skill, and while the
			// unit fights for a camp other than its real one.
			if (!m_Unit.BattleField.InBattle || !m_IsInit)
				return false;
			if (!ExistActive)
				return false;
			if (m_Unit.BattleCamp != m_Unit.RealCamp)
				return false;
			//英雄技能共用冷却
			if (m_Unit.RefData.IsHero)
			{
				// Heroes share one cooldown: the battle info stores the earliest allowed time in
				// milliseconds under HeroCDTime, and a release is refused while it is still ahead
				// of the frame timer.
				long cdTime = BattleField.BattleInfo.Other.QueryLong("HeroCDTime");
				if (cdTime > BattleField.FrameTimer.FixedMSTime)
				{
					return false;
				}
			}
            //手动点击刷新下次主动技能时间
            if (!isAuto && !isInvoke)
            {
                // A manual click that is not invoked directly does not release here: a handle-type
                // skill only runs the deployer's base check and reports the result, while other
                // skills record an InputReleaseSkill operation and report success.
                if (MainSkill.Config.IsHandle)
                {
                    if (!MainSkill.Deployer.IsBaseCheck(isAuto))
                    {
                        return false;
                    }
                }
                else
                {
                    m_Unit.BattleField.BattleInfo.AddOperate(new InputReleaseSkill(m_Unit.UnitId));
                }
                return true;
            }

			// Direct path: the main skill's check must pass, and AfterRelease runs as the
			// completion callback of TryReleaseSkill.
			if (!MainSkill.CheckSkill(isAuto))
				return false;
			return m_MainSkill.TryReleaseSkill(isAuto, AfterRelease, true);
		}

		/// <summary>
		/// Refreshes the display after a main release; a Guard unit also publishes ReleaseSkill
		/// twice, once with 101 + UnitJob - 1 (UnitJob 1 gives 101) and once with the fixed code
		/// 106, each with its real camp.
		/// </summary>
		private void AfterRelease()
		{
			RefreshSkillFill(false);
			if (m_Unit?.UnitData == null)
				return;
			if (m_Unit.UnitType == UnitType.Guard)
			{
				var job = (int)(m_Unit.UnitData.UnitJob) - 1 + 101;
				this.BattleField.MsgManager.Publish("ReleaseSkill", job, (int)m_Unit.UnitData.RealCamp);
				this.BattleField.MsgManager.Publish("ReleaseSkill", 106, (int)m_Unit.UnitData.RealCamp);
			}
		}

		/// <summary>
		/// Counter of units currently acting; every true call needs a matching false call or the
		/// count drifts.
		/// </summary>
		public void SetInSkill(bool inSkill)
		{
			this.InSkillCount += inSkill ? 1 : -1;
		}

		/// <summary>
		/// Linear search by MainID that skips null slots and skills without a config; returns the
		/// first match or null.
		/// </summary>
		public SkillData GetSkillData(int id)
		{
			var datas = SkillDatas;
			if (datas == null)
				return null;
			for (int i = 0; i < datas.Count; i++)
			{
				if (datas[i] != null && datas[i].Config != null && datas[i].Config.MainID == id)
					return datas[i];
			}
			return null;
		}

		/// <summary>
		/// Releases the first skill whose MainID matches at the given position; ids of 0 or below
		/// and unknown ids do nothing.
		/// </summary>
		public void ReleaseSkill(int skillID, Fix3 pos)
		{
			if (skillID > 0)
			{
				var datas = SkillDatas;
				if (datas != null)
				{
					for (int i = 0; i < datas.Count; i++)
					{
						if (datas[i]?.Config != null && datas[i].Config.MainID == skillID)
						{
							datas[i]?.ReleaseSkill(pos);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// 初始化基地技能
		/// </summary>
		private void InitShapeSkills()
		{
			// Castle units only. Every slot first gets a null entry so slot i stays at index i,
			// and the team's shape level supplies a percent cooldown cut and an optional head
			// start.
			if (!m_Unit.IsCastle)
				return;
			var shapeConfig = ShapesConfigCategory.Instance.Get(m_Unit.BattleTeamData.Shape);
			var shapeSkills = m_Unit.BattleTeamData.ShapeSkills;
			if (shapeSkills == null)
				return;
			if (m_CastleSkill == null)
				m_CastleSkill = new List<SkillData>();
			var shapeLevel = m_Unit.BattleTeamData.GetShapeLevel();
			var shapeLevelConfig = ShapeFactoryConfigCategory.Instance.Get(shapeLevel);
			// ShapeCd is a percent reduction: ShapeCd 25 gives fixed100 = 0.25, so a CoolTime of
			// 20 becomes 20 * (1 - 0.25) = 15.
			var fixed100 = (shapeLevelConfig?.ShapeCd ?? Fix64.zero) / Fix64.hundred;
			var mapID = new Dictionary<int, int>();
			int length = ShapeFactoryConfigCategory.Instance.GetSlotCount();
			for (int i = 0; i < length; i++)
			{
				UnitSkillConfig skillConfig = null;
				m_CastleSkill.Add(null);
				// Item1 is the slot's base skill id and Item2 its step; an id of 0 or a list
				// shorter than the slot count leaves the slot empty.
				if (shapeSkills.Count > i && shapeSkills[i].Item1 > 0)
				{
					int step = shapeSkills[i].Item2;
					int skillID = SkillHelper.GetSkillId(shapeSkills[i].Item1, step);
					skillConfig = UnitSkillConfigCategory.Instance.GetSkill(skillID);
				}
				if (skillConfig != null)
				{
					var cdTime = skillConfig.CoolTime * (1 - fixed100);
					//第一个有效技能减少初始cd
					if (mapID.Count == 0 && shapeLevelConfig != null && shapeLevelConfig.InitCd > Fix64.zero)
					{
						// Only the first valid slot sets ShapeInitTime: with cdTime 15 and InitCd
						// 40, the head start is 15 * 40 / 100 = 6.
						ShapeInitTime = cdTime * shapeLevelConfig.InitCd / Fix64.hundred;
					}
					// Slots are keyed by base skill id, so the behaviour loop below places a skill
					// only when its MainID equals that slot's Item1.
					mapID.Add(shapeSkills[i].Item1, i);
					//伤害计算取传入值. 因此需添加到基地技能来增加被宠物攻击
					m_Unit.UnitData.AddSkill(skillConfig.Id);
				}
			}

			var behaves = m_Unit.UnitData.BattleData.Behaves;
			if (behaves != null)
			{
				for (int i = 0; i < behaves.Count; i++)
				{
					var behaveID = behaves[i];
					var skillConfig = BehaviourComponent.Instance.ExportSkillConfig(behaveID);
					if (skillConfig != null)
					{
						// PvP-only shape skills are still added outside PvP so they keep their
						// slot; the rotation skips them when their turn comes.
						var ignorePvpOnly = skillConfig.SkillReleaseType == SkillReleaseType.ShapeSkill && IsPvpOnlySkillDisabled(skillConfig);
						if (CheckSkillRequire(skillConfig, ignorePvpOnly) && skillConfig.SkillReleaseType == SkillReleaseType.ShapeSkill && mapID.TryGetValue(skillConfig.MainID, out var index))
						{
							var skillData = AddSkillData(skillConfig);
							if (skillData != null)
							{
								//cd小于0不会刷新
								var cdTime = skillConfig.CoolTime * (1 - fixed100);
								m_CastleSkill[index] = skillData;
								skillData.BaseSkillCD = Fix64._one;
								// Each placed skill keeps its own reduced cooldown, which the
								// rotation compares against ShapePassTime.
								skillData.ShapeCd = cdTime;
								ExistShapeSkill = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 检测基地技能倒计时
		/// </summary>
		public void RefreshShapeSkillTime()
		{
			// Advances the castle rotation by one 0.2 time step per call. An empty slot is skipped
			// once ShapePunishTime has passed on it, carrying any leftover time to the next slot;
			// a filled slot waits until ShapePassTime reaches its ShapeCd.
			if (m_CastleSkill == null || m_CastleSkill.Count <= 0 || !ExistShapeSkill)
				return;
			
			Fix64 updateTime = (Fix64)0.2f;
			// The rotation covers the smaller of the team's shape-skill limit and the number of
			// slots.
			int maxShapeCount = Math.Min(TeamConfig.GetMaxShapeSkillCount(BattleField.TeamType, BattleField.BattleType), m_CastleSkill.Count);
			while (true)
			{
				if (ShapeSkillIndex >= maxShapeCount)
					ShapeSkillIndex = 0;
				var skillData = m_CastleSkill[ShapeSkillIndex];
				if (skillData == null)
				{
					ShapePassTime += updateTime;
					// The step is spent once; later passes of the loop after moving to another
					// slot add no further time.
					updateTime = Fix64.zero;

					// With ShapePunishTime 1 and 0.9 already passed, this step makes 1.1, so the
					// loop moves on with 0.1 carried over.
					if (ShapePassTime >= CommonConfig.ShapePunishTime)
					{
						ShapePassTime -= CommonConfig.ShapePunishTime;
						ShapeSkillIndex++;
						if (ShapeSkillIndex >= maxShapeCount)
							ShapeSkillIndex = 0;
						continue;
					}
				}
				else
				{
					// The head start is applied once, on the first filled slot whose cooldown is
					// longer than it: with 6 against a ShapeCd of 15, pass time jumps by 6 and the
					// head start drops to 0.
					if (ShapeInitTime < skillData.ShapeCd && ShapeInitTime > Fix64.zero)
					{
						ShapePassTime += ShapeInitTime;
						ShapeInitTime = Fix64.zero;
					}
					ShapePassTime += updateTime;
					updateTime = Fix64.zero;

					// A head start at least as long as this slot's cooldown is capped to it and
					// kept for a later slot.
					if (ShapeInitTime >= skillData.ShapeCd)
						ShapeInitTime = skillData.ShapeCd;

					// A disabled PvP-only skill is skipped only once its cooldown has elapsed, so
					// it still uses up its turn; its pass time then resets to zero.
					if (IsShapeSkillDisabled(skillData) && ShapePassTime >= skillData.ShapeCd)
					{
						SkipCurShapeSkill(maxShapeCount);
						continue;
					}
				}

				break;
			}
		}

		/// <summary>
		/// 获取基地技能
		/// </summary>
		/// <returns></returns>
		public SkillData GetCurShapeSkill()
		{
			// Returns the skill in the current slot, which is null for an empty slot, when no
			// shape skill exists, or when the index is past the list.
			if (m_CastleSkill == null || !ExistShapeSkill || m_CastleSkill.Count <= ShapeSkillIndex)
				return null;
			var skillData = m_CastleSkill[ShapeSkillIndex];
			return skillData;
		}

		/// <summary>
		/// 检测基地技能
		/// </summary>
		/// <returns></returns>
		public bool CheckShapeSkill(bool isInvoke = true)
		{
			// Automatic release of the current slot's shape skill; false when the slot is empty.
			var skillData = GetCurShapeSkill();
			if (skillData == null)
				return false;
			return ReleaseShapeSkill(skillData, true, isInvoke);
		}

		/// <summary>
		/// 释放基地技能
		/// </summary>
		/// <returns></returns>
		public bool ReleaseShapeSkill(SkillData skillData, bool isAuto, bool isInvoke = true)
		{
			// A shape skill can be released only after its slot's ShapePassTime has reached its
			// ShapeCd, and never when it is PvP-only outside PvP.
			if (!m_Unit.BattleField.InBattle || !m_IsInit || skillData == null)
				return false;
			if (IsShapeSkillDisabled(skillData))
				return false;
			if (ShapePassTime < skillData.ShapeCd)
				return false;
			
			// A manual request that is not invoked directly records an InputReleaseCastleSkill
			// operation and reports success without releasing now.
			if (!isAuto && !isInvoke)
			{
				m_Unit.BattleField.BattleInfo.AddOperate(new InputReleaseCastleSkill(m_Unit.UnitId, skillData.Config.MainID));
				return true;
			}
			
			if (!skillData.CheckSkill(isAuto))
				return false;
			// IsReleasing is cleared in AfterShapeRelease, which also advances the rotation to the
			// next slot.
			skillData.IsReleasing = true;
			bool result = skillData.TryReleaseSkill(isAuto, ()=> AfterShapeRelease(skillData), isInvoke);
			// The castle skill count grows only for successful releases that were invoked
			// directly.
			if (result && isInvoke)
				m_Unit.UnitData.BattleData.CastleSkillCount++;
			return result;
		}

		/// <summary>
		/// Completion callback of a shape release: clears the releasing flag, publishes the cast
		/// for units not on the right side, and moves to the next slot.
		/// </summary>
		private void AfterShapeRelease(SkillData skillData)
		{
			skillData.IsReleasing = false;
			if (!skillData.Unit.IsRight)
			{
				BattleField.MsgManager.Publish("AfterReleasePlayerShapeSkill", skillData.SkillID);
			}
			SkipCurShapeSkill(Math.Min(TeamConfig.GetMaxShapeSkillCount(BattleField.TeamType, BattleField.BattleType), m_CastleSkill.Count));
		}

		/// <summary>
		/// Unlike the empty-slot path, this resets ShapePassTime to zero rather than carrying
		/// leftover time, and it wraps the index at maxShapeCount.
		/// </summary>
		private void SkipCurShapeSkill(int maxShapeCount)
		{
			ShapePassTime = Fix64.zero;
			ShapeSkillIndex++;
			if (ShapeSkillIndex >= maxShapeCount)
				ShapeSkillIndex = 0;
		}

		/// <summary>
		/// Snapshot of the rotation: the head start only while positive, the pass time, the index,
		/// and a positive relive value from the battle data under its fixed key; the result is
		/// empty when the unit has no shape skill.
		/// </summary>
		public DData GetShapeSkillCache()
		{
			var data = new DData();
			if (this.ExistShapeSkill)
			{
				if (this.ShapeInitTime > Fix64.zero)
					data.SetFix64("init", this.ShapeInitTime);
				data.SetFix64("pass", this.ShapePassTime);
				data.SetInt("index", this.ShapeSkillIndex);

				var relive = m_Unit.BattleData.QueryFix64("9013101_Relive");
				if (relive > Fix64.zero)
					data.SetFix64("9013101_Relive", relive);
			}
			return data;
		}

		/// <summary>
		/// Restores a snapshot from GetShapeSkillCache; a null or empty snapshot leaves the current
		/// rotation untouched.
		/// </summary>
		public void SetShapeSkillCache(DData data)
		{
			if (data == null || data.Count <= 0)
				return;
			this.ShapeInitTime = data.QueryFix64("init");
			this.ShapePassTime = data.QueryFix64("pass");
			this.ShapeSkillIndex = data.QueryInt("index");

			if (data.ContainsKey("9013101_Relive"))
				m_Unit.BattleData.SetOther("9013101_Relive", data.QueryFix64("9013101_Relive"));
		}

		/// <summary>
		/// 初始化刻印技能
		/// </summary>
		private void InitEngramForgeSkills()
		{
			// Castle units with at least one engram slot only. Both lists are rebuilt to the map's
			// upper limit, padding with null past the configured slots, and the feature counts as
			// present even if every slot ends up empty.
			if (!m_Unit.IsCastle)
				return;

			var slotList = m_Unit.BattleTeamData?.EngramForgeSkillSlots;
			if (slotList == null || slotList.Count <= 0)
				return;
			if (m_EngramForgeSkills == null)
				m_EngramForgeSkills = new List<SkillData>();
			m_EngramForgeSkills.Clear();
			if (m_EngramForgeChildSkills == null)
				m_EngramForgeChildSkills = new List<SkillData>();
			m_EngramForgeChildSkills.Clear();
			ExistEngramForgeSkill = true;

			int upper = MapComponent.GetEngramForgeUpper(BattleField.TeamType);
			for (int i = 0; i < upper; i++)
			{
				SkillData skillData = null;
				SkillData childSkillData = null;
				var slot = i < slotList.Count ? slotList[i] : null;
				if (slot != null && slot.HasSkill)
				{
					// A child skill is created only alongside a main slot skill and is stored at
					// the same index.
					skillData = AddEngramForgeSkillData(slot.SkillId, slot.Slot, slot.ItemId, slot.Level, false);
					if (slot.ChildSkill > 0)
						childSkillData = AddEngramForgeSkillData(slot.ChildSkill, slot.Slot, slot.ChildItemId, slot.ChildLevel, true);
				}

				m_EngramForgeSkills.Add(skillData);
				m_EngramForgeChildSkills.Add(childSkillData);
			}
		}

		/// <summary>
		/// Returns null and writes a battle log line when the skill id is unknown; PvP-only skills
		/// pass the requirement check, and an added skill is also registered on the unit data.
		/// </summary>
		private SkillData AddEngramForgeSkillData(int skillId, int slot, int itemId, int level, bool isChild)
		{
			var config = UnitSkillConfigCategory.Instance.GetSkill(skillId);
			if (config == null)
			{
				var typeName = isChild ? "子刻印技能" : "刻印技能";
				BattleField.BattleInfo.AddLog($"不存在{typeName}: slot|{slot} item|{itemId} lv|{level} skill|{skillId}", m_Unit.IsEnemy);
				return null;
			}
			var ignorePvpOnly = IsPvpOnlySkillDisabled(config);
			if (!CheckSkillRequire(config, ignorePvpOnly))
				return null;
			var skillData = AddSkillData(config);
			if (skillData != null)
				m_Unit.UnitData.AddSkill(config.Id, false);
			return skillData;
		}

		/// <summary>
		/// Energy has no upper cap here; each positive gain publishes the new total with the team
		/// data.
		/// </summary>
		public void AddEngramForgeSkillEnergy(int value)
		{
			if (value <= 0 || !ExistEngramForgeSkill)
				return;
			EngramForgeSkillEnergy += value;
			BattleField.MsgManager.Publish("EngramForgeEnergyChanged", m_Unit.BattleTeamData, EngramForgeSkillEnergy);
		}

		/// <summary>
		/// A hero skill cast grants 3 engram energy.
		/// </summary>
		public void AddEngramForgeHeroSkillEnergy()
		{
			AddEngramForgeSkillEnergy(3);
		}

		/// <summary>
		/// A hero death grants 8 energy when it was an enemy hero and 5 otherwise.
		/// </summary>
		public void AddEngramForgeHeroDieEnergy(bool isEnemyHero)
		{
			AddEngramForgeSkillEnergy(isEnemyHero ? 8 : 5);
		}

		/// <summary>
		/// 检测刻印技能倒计时
		/// </summary>
		public void RefreshEngramForgeSkillTime()
		{
			// Called per 0.2 time step. The public cooldown ticks down and can fall below zero,
			// which still counts as ready; energy time is converted to energy in whole intervals.
			if (!ExistEngramForgeSkill)
				return;
			if (m_EngramForgePublicCd > Fix64.zero)
			{
				m_EngramForgePublicCd -= 0.2f;
			}
			m_EngramForgeEnergyTime += 0.2f;
			// With an interval of 1, five calls add up to 1.0 and grant 5 energy; a large backlog
			// grants several batches in one call.
			while (m_EngramForgeEnergyTime >= CommonConfig.EngramForgeTimeInteval)
			{
				m_EngramForgeEnergyTime -= CommonConfig.EngramForgeTimeInteval;
				AddEngramForgeSkillEnergy(5);
			}
		}

		/// <summary>
		/// 检测刻印技能
		/// </summary>
		/// <returns></returns>
		public bool CheckEngramForgeSkill(bool isInvoke = true)
		{
			// Needs at least 50 energy and no running public cooldown before trying the current
			// slot.
			if (!ExistEngramForgeSkill || EngramForgeSkillEnergy < 50)
				return false;
			if (m_EngramForgePublicCd > Fix64.zero)
				return false;
			return ReleaseEngramForgeSkill(GetCurEngramForgeSkill(), true, isInvoke);
		}

		/// <summary>
		/// Wraps the index back to 0 when it has reached the list length, which happens after
		/// SkipCurEngramForgeSkill pushes it to the upper limit.
		/// </summary>
		public SkillData GetCurEngramForgeSkill()
		{
			if (m_EngramForgeSkills == null || m_EngramForgeSkills.Count <= 0)
				return null;
			if (EngramForgeSkillIndex >= m_EngramForgeSkills.Count)
				EngramForgeSkillIndex = 0;
			return m_EngramForgeSkills[EngramForgeSkillIndex];
		}

		/// <summary>
		/// Reads the same index as the main engram list, so it returns the child paired with the
		/// slot that was just cast.
		/// </summary>
		private SkillData GetCurEngramForgeChildSkill()
		{
			if (m_EngramForgeChildSkills == null || m_EngramForgeChildSkills.Count <= 0)
				return null;
			if (EngramForgeSkillIndex >= m_EngramForgeChildSkills.Count)
				EngramForgeSkillIndex = 0;
			return m_EngramForgeChildSkills[EngramForgeSkillIndex];
		}

		/// <summary>
		/// 释放刻印技能
		/// </summary>
		/// <returns></returns>
		private bool ReleaseEngramForgeSkill(SkillData skillData, bool isAuto, bool isInvoke = true)
		{
			// The 50 energy is spent before the slot is tried, so an empty slot, a PvP-only skill
			// outside PvP or a failed check still costs energy: 60 energy then leaves 10 and moves
			// to the next slot.
			if (!m_Unit.BattleField.InBattle || !m_IsInit || !ExistEngramForgeSkill)
				return false;
			
			if (EngramForgeSkillEnergy < 50)
				return false;
			// A skill still releasing blocks the attempt without spending energy.
			if (skillData != null && skillData.IsReleasing)
				return false;
			
			EngramForgeSkillEnergy -= 50;
			bool result = false;
			if (skillData != null && !IsPvpOnlySkillDisabled(skillData.Config) && skillData.CheckSkill(isAuto))
			{
				skillData.IsReleasing = true;
				result = skillData.TryReleaseSkill(isAuto, () => AfterEngramForgeRelease(skillData), isInvoke);
				if (!result)
				{
					skillData.IsReleasing = false;
				}
				else
				{
					// On success the public cooldown starts and the slot advances later, in
					// AfterEngramForgeRelease.
					m_EngramForgePublicCd = CommonConfig.EngramForgePublicCd;
				}
			}
			// On failure the slot advances right away, and the energy change is published because
			// no release event follows.
			if (!result)
			{
				SkipCurEngramForgeSkill();
				BattleField.MsgManager.Publish("EngramForgeEnergyChanged", m_Unit.BattleTeamData, EngramForgeSkillEnergy);
			}
			return result;
		}

		/// <summary>
		/// The child is released before the index advances, since GetCurEngramForgeChildSkill reads
		/// the current index.
		/// </summary>
		private void AfterEngramForgeRelease(SkillData skillData)
		{
			skillData.IsReleasing = false;
			ReleaseEngramForgeChildSkill(GetCurEngramForgeChildSkill(), true);
			BattleField.MsgManager.Publish("AfterReleasePlayerEngramForgeSkill", skillData.Unit.BattleTeamData, skillData.SkillID);
			SkipCurEngramForgeSkill();
		}

		/// <summary>
		/// Releases a paired child skill with engrave focus suppressed only for the duration of the
		/// call; the finally block clears that flag even if the release throws.
		/// </summary>
		private void ReleaseEngramForgeChildSkill(SkillData skillData, bool isAuto, bool isInvoke = true)
		{
			if (skillData == null || skillData.IsReleasing || IsPvpOnlySkillDisabled(skillData.Config))
				return;
			if (!skillData.CheckSkill(isAuto))
				return;
			bool result = false;
			skillData.IsReleasing = true;
			skillData.SuppressEngraveSkillFocus = true;
			try
			{
				result = skillData.TryReleaseSkill(isAuto, () => 
				{
					skillData.IsReleasing = false;
				}, isInvoke);
			}
			finally
			{
				// A successful release clears IsReleasing in its own callback; any other outcome
				// clears it here.
				if (!result)
					skillData.IsReleasing = false;
				skillData.SuppressEngraveSkillFocus = false;
			}
		}

		/// <summary>
		/// Wraps at the map's engram upper limit, not at the list length.
		/// </summary>
		private void SkipCurEngramForgeSkill()
		{
			int upper = MapComponent.GetEngramForgeUpper(BattleField.TeamType);
			EngramForgeSkillIndex++;
			if (EngramForgeSkillIndex >= upper)
				EngramForgeSkillIndex = 0;
		}

		public DData GetEngramForgeSkillCache()
		{
			var data = new DData();
			if (ExistEngramForgeSkill)
			{
				data.SetInt("energy", EngramForgeSkillEnergy);
				data.SetFix64("time", this.m_EngramForgeEnergyTime);
				data.SetFix64("cd", this.m_EngramForgePublicCd);
				data.SetInt("index", EngramForgeSkillIndex);
			}
			return data;
		}

		public void SetEngramForgeSkillCache(DData data)
		{
			if (data == null || data.Count <= 0)
				return;
			this.EngramForgeSkillEnergy = data.QueryInt("energy");
			this.m_EngramForgeEnergyTime = data.QueryFix64("time");
			this.m_EngramForgePublicCd = data.QueryFix64("cd");
			this.EngramForgeSkillIndex = data.QueryInt("index");
		}

		/// <summary>
		/// 触发技能执行
		/// <para>不在binding部分触发的(buff结束、召唤宠单位死亡)</para>
		/// </summary>
		/// <param name="type"></param>
		public void OnTriggerSkill(RefTriggerType type, SubUnit target = null, DData data = null)
		{
			// Fires skills registered under the bare trigger type, which AddRefTrigger produces
			// for skills whose RefSkill is 0. Only proxy skills or skills whose deployer reports a
			// ref trigger react.
			if (SkillDatas == null)
				return;
			if (m_RefSkills == null)
				return;
			long key = ((int)type);
			if (!m_RefSkills.ContainsKey(key))
				return;
			var skillArray = m_RefSkills[key];
			for (int i = 0; i < skillArray.Length; i++)
			{
				int index = skillArray[i];
				// Indexes past the current list length are skipped; null slots left by removal are
				// skipped below.
				if (SkillDatas.Count > index)
				{
					var skillData = SkillDatas[index];
					if (skillData != null && !skillData.IsDisposed)
					{
						if (skillData.Config.IsProxy || skillData.Deployer.IsRefTrigger())
						{
							switch (type)
							{
								case RefTriggerType.BeforeDead:
								case RefTriggerType.Hit:
								case RefTriggerType.Hited:
								case RefTriggerType.Damage:
								case RefTriggerType.AfterSummon:
									// These triggers reset the skill timer and deploy a fresh
									// release aimed at the given target.
									skillData.ResetTime(0);
									var releaseID1 = BattleField.IDGenerater.Get();
									skillData.Deployer.CreateReleaseData(releaseID1, 0, target);
									skillData.Deployer.DeploySkill(releaseID1, true);
									break;
								case RefTriggerType.ShieldChange:
									// A shield change without data is ignored; otherwise the event
									// data is copied into the new release data before deploying.
									if (data == null)
										break;
									if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && BattleField.EnableLog)
									{
										Log.Info($"[{SingleComponent<UnitHelper>.Instance.GetName(m_Unit.UnitId)}] 触发护盾变化: 剩余值|{data.QueryInt("RemainShield")}， 吸收值|{data.QueryInt("CostShield")}");
									}
									skillData.ResetTime(0);
									var releaseID = BattleField.IDGenerater.Get();
									var releaseData = skillData.Deployer.CreateReleaseData(releaseID, 0, target);
									releaseData.Copy(data);
									skillData.Deployer.DeploySkill(releaseID, true);
									break;
								default:
									// Other trigger types use the skill's ordinary release.
									skillData.ReleaseSkill();
									break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fires skills that reference the source release's skill: the key is that skill's MainID *
		/// 10000 + trigger type. A release the field marks unavailable is ignored, and OnPreTrigger
		/// still runs when no trigger map exists.
		/// </summary>
		public void OnTriggerSkill(RefTriggerType type, long releaseID, SubUnit target = null, Action<DData> action = null)
		{
			if (SkillDatas == null || BattleField.UnAvailableSkill(releaseID))
				return;
			OnPreTrigger(type, releaseID, target);

			if (m_RefSkills == null)
				return;
			DData data = BattleField.SkillRelease.Get(releaseID);
			var refSkill = data.Query<SkillData>("SkillData");
			long key = refSkill.Config.MainID * 10000L + (int)type;
			if (!m_RefSkills.ContainsKey(key))
				return;
			// Most cases deploy from the source release's stored position; some use the target's
			// position instead.
			Fix3 position = data.Query<Fix3>("Position");
			var skillArray = m_RefSkills[key];
			for (int i = 0; i < skillArray.Length; i++)
			{
				int index = skillArray[i];
				if (SkillDatas.Count > index)
				{
					var skillData = SkillDatas[index];
					if (skillData != null && !skillData.IsDisposed)
					{
						if (skillData.Config.IsProxy || skillData.Deployer.IsRefTrigger())
						{
							// The optional SubTriggerType in the skill's extra data selects
							// variants such as CureDamage and the position rules in OnTriggerLast.
							var subTriggerType = (RefSubTriggerType)skillData.Other.QueryInt("SubTriggerType");
							switch (type)
							{
								case RefTriggerType.Init:
									//前置条件加进来，通过源ID关联源数据
									var newData = skillData.GetReleaseData();
									// Init links the skill's existing release data to the source
									// release id and then runs its impact on its own release id,
									// instead of creating a new release.
									newData.SetLong("TargetReleaseID", releaseID);
									skillData.Deployer.ImpactTargetsArray(skillData.ReleaseID).Coroutine();
									break;
								//施法时
								case RefTriggerType.Target:
								case RefTriggerType.ShootTarget:
								case RefTriggerType.UpdateTarget:
								case RefTriggerType.HitTarget:
								case RefTriggerType.SkillTarget:
									// Target-style triggers need a target that meets the skill's
									// requirements; each hit creates a child release of the
									// source, and the action callback can edit the data before
									// deploying.
									if (target == null)
										break;
									if (!SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(skillData, target))
										break;
									var releaseID1 = BattleField.IDGenerater.Get();
									var data1 = skillData.Deployer.CreateReleaseData(releaseID1, releaseID, target);
									data1.Set("Position", position);
									action?.Invoke(data1);
									skillData.Deployer.DeploySkill(releaseID1, true);
									break;
								case RefTriggerType.AfterMutiny:
									if (target == null)
										break;
									if (!SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(skillData, target))
										break;
									var releaseID2 = BattleField.IDGenerater.Get();
									var data2 = skillData.Deployer.CreateReleaseData(releaseID2, releaseID, target);
									data2.Set("Position", target.Position);
									action?.Invoke(data2);
									skillData.Deployer.DeploySkill(releaseID2, true);
									break;
								// No target is locked; the CureDamage variant carries the source's
								// CauseSkillDamage into the new release.
								case RefTriggerType.TargetNoLock:
									var releaseID3 = BattleField.IDGenerater.Get();
									var data3 = skillData.Deployer.CreateReleaseData(releaseID3, releaseID);
									data3.Set("Position", position);
									if (subTriggerType == RefSubTriggerType.CureDamage)
										data3.SetInt("CauseSkillDamage", data.QueryInt("CauseSkillDamage"));
									action?.Invoke(data3);
									skillData.Deployer.DeploySkill(releaseID3, true);
									break;
								case RefTriggerType.SkillDamage:
									var releaseID6 = BattleField.IDGenerater.Get();
									var data7 = skillData.Deployer.CreateReleaseData(releaseID6, releaseID);
									data7.Set("Position", position);
									action?.Invoke(data7);
									skillData.Deployer.DeploySkill(releaseID6, true);
									break;
								case RefTriggerType.SummonSkill:
									var dbData = new DData();
									// The summon gets a copy of this skill's config: if
									// NewRefSkillTrigger is set, the copy is rewired to
									// NewRefSkill with that trigger, otherwise its trigger fields
									// are removed so the copy does not register the same trigger
									// again.
									skillData.Config.CopyDB(dbData);
									if (skillData.Other.QueryInt("NewRefSkillTrigger") > 0)
									{
										dbData.SetInt("RefSkill", skillData.Other.QueryInt("NewRefSkill"));
										dbData.Set("RefTriggerType", (RefTriggerType)skillData.Other.QueryInt("NewRefSkillTrigger"));
									}
									else
									{
										dbData.Remove("RefSkill");
										dbData.Remove("RefTriggerType");
									}
									var config = UnitSkillConfigCategory.Instance.Create(dbData);
									// The copy is tagged with this skill's MainID before it is
									// added to the target's own skill component, followed by every
									// id in AddSummonSkill.
									config.SetExtra(skillData.Config.MainID);
									target.SkillComponent.AddSkillData(config);
									var ids = skillData.Other.QueryIntArray("AddSummonSkill");
									if (ids == null || ids.Length == 0)
										break;
									for (int j = 0; j < ids.Length; j++)
									{
										target.SkillComponent.AddSkillData(UnitSkillConfigCategory.Instance.GetSkill(ids[j]));
									}
									break;
								case RefTriggerType.LastAfter:
								case RefTriggerType.Final:
									// Final and LastAfter shift the source position by the skill's
									// wave offset before the tail handling.
									OnTriggerLast(position + skillData.WaveOffset, skillData, subTriggerType, releaseID);
									break;
								case RefTriggerType.TargetPos:
									if (target == null)
										break;
									var releaseID5 = BattleField.IDGenerater.Get();
									var data6 = skillData.Deployer.CreateReleaseData(releaseID5, releaseID);
									data6.Set("Position", target.Position);
									action?.Invoke(data6);
									skillData.Deployer.DeploySkill(releaseID5, true);
									break;
								case RefTriggerType.Buff:
									if (target == null)
										break;
									// Without a behaviour id the buff is applied directly using
									// the negated IsAdd value; with one, a new release carries
									// IsAdd unchanged.
									if (string.IsNullOrEmpty(skillData.Config.BehaviorId))
									{
										bool isAdd = !data.QueryBoolean("IsAdd");
										SingleComponent<SkillHelper>.Instance.AddBuff(skillData, target, isAdd, releaseID);
									}
									else
									{
										var releaseID7 = BattleField.IDGenerater.Get();
										var data8 = skillData.Deployer.CreateReleaseData(releaseID7, releaseID, target);
										data8.Set("Position", position);
										data8.SetBoolean("IsAdd", data.QueryBoolean("IsAdd"));
										skillData.Deployer.DeploySkill(releaseID7, true);
									}
									break;
								default:
									OnTriggerLast(position, skillData, subTriggerType, releaseID);
									break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 触发前的逻辑
		/// </summary>
		/// <param name="type"></param>
		/// <param name="releaseID"></param>
		/// <param name="target"></param>
		private void OnPreTrigger(RefTriggerType type, long releaseID, SubUnit target = null)
		{
			// Publishes SkilledTarget when a target is given and the trigger counts as directed:
			// for a Shoot skill only ShootTarget does, for other skills Target, UpdateTarget,
			// HitTarget and SkillTarget do.
			DData data = BattleField.SkillRelease.Get(releaseID);
			var refSkill = data.Query<SkillData>("SkillData");
			if (target != null)
			{
				bool isDirected = false;
				if (refSkill.Config.SkillType == SkillType.Shoot)
				{
					isDirected = type == RefTriggerType.ShootTarget;
				}
				else if (type == RefTriggerType.Target || type == RefTriggerType.UpdateTarget || type == RefTriggerType.HitTarget || type == RefTriggerType.SkillTarget)
				{
					isDirected = true;
				}
				if (isDirected)
				{
					BattleField.MsgManager.Publish("SkilledTarget", releaseID, target);
				}
			}
		}

		/// <summary>
		/// 尾端技能处理
		/// </summary>
		/// <param name="position"></param>
		/// <param name="refSkill"></param>
		/// <param name="subTriggerType"></param>
		/// <param name="releaseID"></param>
		private void OnTriggerLast(Fix3 position, SkillData refSkill, RefSubTriggerType subTriggerType, long releaseID)
		{
			// Creates at most one temporary release, and only when damage inheritance, a locked
			// target list or IsSubSkill needs one; otherwise the skill is released plainly at the
			// chosen position. Nothing happens when the source release is gone.
			DData data = BattleField.SkillRelease.Get(releaseID);
			if (data == null)
				return;
			Fix3 skillPos = position;
			long tempId = 0;
			DData tempData = null;
			// Guarded on tempId so the temporary release is created once, with the position known
			// at that moment.
			void InitTempData()
			{
				if (tempId == 0)
				{
					tempId = BattleField.IDGenerater.Get();
					tempData = refSkill.Deployer.CreateReleaseData(tempId, releaseID);
					tempData.Set("Position", skillPos);
				}
			}
			//伤害继承
			Fix64 extendDamage = refSkill.GetOtherValue("ExtendDamage", true);
			if (extendDamage > Fix64.zero)
			{
				InitTempData();
				// Inherited damage is the source's accumulated damage times the configured ratio:
				// 1000 with a ratio of 0.5 gives 500.
				extendDamage = data.QueryFix64("AccumulateDamage") * extendDamage;
				if (GlobalConstant.PrintBattleLog)
				{
					m_Unit.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(m_Unit.UnitId)}-{refSkill.SkillID}]继承伤害比例: {extendDamage.Format(4)}, {skillPos}", m_Unit.IsEnemy);
				}
				tempData.SetFix64("ReleaseDamage", extendDamage);
			}
			Fix64 extendCauseDamage = refSkill.GetOtherValue("ExtendCauseDamage", true);
			if (extendCauseDamage > Fix64.zero)
			{
				InitTempData();
				// This ratio is a percent: a CauseSkillDamage of 200 with 50 gives 200 * 50 / 100
				// = 100.
				extendCauseDamage = data.QueryInt("CauseSkillDamage") * extendCauseDamage / Fix64.hundred;
				if (GlobalConstant.PrintBattleLog)
				{
					m_Unit.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(m_Unit.UnitId)}-{refSkill.SkillID}]继承造成伤害比例: {extendCauseDamage.Format(4)}, {skillPos}", m_Unit.IsEnemy);
				}
				tempData.SetFix64("CauseSkillDamage", extendCauseDamage);
			}
			switch (subTriggerType)
			{
				case RefSubTriggerType.LockTargetHitedPos:
					// Only skillPos changes here; a temporary release created earlier keeps the
					// position it was given, so the new position reaches the plain release or a
					// temporary release created afterwards.
					var target = BattleField.GetUnit(data.QueryLong("SkillTarget"), true);
					if (target != null)
						skillPos = target.HitedPos;
					break;
				case RefSubTriggerType.LockTargets:
					InitTempData();
					var targets = data.Query<LongArray>("SkillTargets");
					// The source's target list is copied so the new release holds its own array.
					tempData.Set("SkillTargets", targets.Copy());
					break;
			}
			// A sub skill always deploys through a temporary release linked to the source, even
			// with no inherited values.
			if (tempId == 0 && refSkill.Other.QueryBoolean("IsSubSkill"))
				InitTempData();
			if (tempId != 0)
			{
				refSkill.Deployer.DeploySkill(tempId, true);
			}
			else
			{
				refSkill.ReleaseSkill(skillPos);
			}
		}

		/// <summary>
		/// 判断是否有指定的触发器存在
		/// </summary>
		/// <param name="type"></param>
		/// <param name="releaseID"></param>
		/// <returns></returns>
		public bool ExistTriggerSkill(RefTriggerType type, long releaseID)
		{
			// Uses the same key as the release-id OnTriggerSkill overload, so it tells whether
			// that call would find any skills for this source and trigger type.
			if (m_RefSkills == null || SkillDatas == null || BattleField.UnAvailableSkill(releaseID))
				return false;
			DData data = BattleField.SkillRelease.Get(releaseID);
			var refSkill = data.Query<SkillData>("SkillData");
			long key = refSkill.Config.MainID * 10000L + (int)type;
			if (!m_RefSkills.ContainsKey(key))
				return false;
			return true;
		}

		/// <summary>
		/// 显示/隐藏技能
		/// </summary>
		/// <param name="isShow"></param>
		public void ShowSkill(bool isShow)
		{
		}

		/// <summary>
		/// 刷新进度
		/// </summary>
		/// <param name="percent"></param>
		/// <param name="isMove"></param>
		private void RefreshProgress(Fix64 percent, bool isMove)
		{

		}

		/// <summary>
		/// 显示/隐藏技能
		/// </summary>
		/// <param name="isShow"></param>
		public void ShowHolyItemSkill(bool isShow)
		{
		}

		/// <summary>
		/// 刷新圣物技能进度
		/// </summary>
		/// <param name="percent"></param>
		public void RefreshHolyItemSkillProgress(Fix64 percent)
		{

		}
	}
}
