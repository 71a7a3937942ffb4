/*
 * Tracks a battle unit's hit points as accumulated lost HP (m_CostHp) measured against a maximum
 * read from the unit's data, and applies heals, damage, direct HP sets and a lifetime drain.
 * DoCure can run GetRealCure to scale an amount by cure rates, reductions and life-steal buffs,
 * then lowers lost HP, clamps it at zero and fires buff triggers and messages. DoDamage passes
 * damage through camp mitigation and the shield, raises pre-death triggers, then adds lost HP up
 * to the maximum, holding the unit at 1 HP while invincible or keep-alive. OnAwake must run first
 * because it binds the unit that every other member reads. When the bar is shown, a survive task
 * starts at battle start, drains HP over the unit's lifetime, and is cancelled on dispose.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Lost HP is stored instead of current HP, so CurHp is always MaxHp minus m_CostHp and follows
	/// any change to the unit's maximum.
	/// </summary>
	[HideInHierarchy]
	public class UnitLifeComponent : BattleComponent
	{
		/// <summary>
		/// 单位代价血量
		/// </summary>
		private int m_CostHp;

		/// <summary>
		/// 是否显示血条
		/// </summary>
		private bool m_IsShow;

		/// <summary>
		/// 单位
		/// </summary>
		private SubUnit m_Unit;
		
		/// <summary>
		/// 存活时间环境
		/// </summary>
		private BattleCancellationTokenSource m_SurviveCancel;
		
		/// <summary>
		/// 单位剩余血量
		/// </summary>
		public int CurHp => MaxHp - m_CostHp;
		
		/// <summary>
		/// 单位最大血量
		/// </summary>
		public int MaxHp => m_Unit.UnitData.Hp;
		
		/// <summary>
		/// 当前护盾量
		/// </summary>
		public int CurShield => m_Unit.UnitData.Shield.TotalRemainShield;
		
		/// <summary>
		/// 护盾最大值
		/// </summary>
		public int MaxShield => m_Unit.UnitData.Shield.TotalShield;
		
		/// <summary>
		/// 剩余血量百分比
		/// </summary>
		public Fix64 HpPercent => MaxHp <= 0 ? 0 : (Fix64)CurHp / MaxHp;
		
		/// <summary>
		/// 护盾血量百分比
		/// </summary>
		public Fix64 ShieldPercent => MaxShield <= 0 ? 0 : (Fix64)CurShield / MaxShield;

		/// <summary>
		/// 最后一次治疗量
		/// </summary>
		public int LastCureHp { get; private set; }
		
		/// <summary>
		/// 最后一次治疗技能类型
		/// </summary>
		public int LastCureSkillKind { get; private set; }
		
		/// <summary>
		/// 最后一次受伤量
		/// </summary>
		public int LastCostHp { get; private set; }
		
		/// <summary>
		/// 总治疗量
		/// </summary>
		public int CureHp { get; private set; }

		/// <summary>
		/// 代价血量
		/// </summary>
		public int CostHp => m_CostHp;

		protected override void OnAwake()
		{
			// Requires the parent BasicUnit to hold a SubUnit, and registers this component on it
			// so other code reaches it through LifeComponent.
			m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
			m_Unit.LifeComponent = this;

			CureHp = 0;
			LastCureHp = 0;
			m_CostHp = 0;

			// The bar is shown only for a non-castle unit that has HP and is not invincible, and
			// for a boss only when it is also a summon.
			var isShow = !m_Unit.IsCastle && m_Unit.UnitData.ExistHp && !m_Unit.UnitData.IsInvincible && (!m_Unit.IsBoss || m_Unit.IsSummon);
			isShow = isShow && !m_Unit.RefData.Other.QueryBoolean("NoShowLife");
			RefreshShow(isShow);
		}

		/// <summary>
		/// Passing false only clears the flag and does not cancel a survive task that is already
		/// running.
		/// </summary>
		public void RefreshShow(bool isShow)
		{
			m_IsShow = isShow;
			if (m_IsShow)
			{
				// Starts the survive task at once when the battle is running and the unit is not
				// BeAided; otherwise it waits for the StartBattle message.
				if (m_Unit.BattleType != BattleType.BeAided && m_Unit.BattleField.InBattle)
				{
					OnStartBattle();
				}
				else
				{
					this.Subscribe("StartBattle", OnStartBattle, true);
				}
			}
		}

		protected override void OnDisposed()
		{
			base.OnDisposed();
			// The task is stopped before m_Unit is cleared because its loop reads m_Unit on every
			// tick.
			StopSurviveTask();
			m_Unit.LifeComponent = null;
			m_Unit = null;
		}

		/// <summary>
		/// 战斗开始
		/// </summary>
		private void OnStartBattle()
		{
			DoSurviveTask().Coroutine();
		}
		
		/// <summary>
		/// 获取真实的治疗量
		/// </summary>
		/// <param name="cureHp">治疗量</param>
		/// <param name="fromUnit">治疗来源</param>
		/// <param name="cureType">治疗类型</param>
		public int GetRealCure(int cureHp, SubUnit fromUnit, string cureType = "None", long sourceReleaseId = -1, BuffData sourceBuff = null, BattleAnalyticsEvent sourceEvent = null)
		{
			// NoCure blocks healing even when GetRealCure is called directly, not only through
			// DoCure.
			if (m_Unit.BuffComponent.ExistBuff(BuffType.NoCure)) return 0;
			
			// 单位总体治疗率  下面是治疗量相关 
			Fix64 totalCurePercent = m_Unit.UnitData.CurePercent;

			// 单位本身对自身的治疗率
			if (fromUnit == null || fromUnit.UnitId != 12001 || m_Unit.UnitData.GetBuffValue(628) == 0)
			{
				// Buff value 629 is added unless the healer has UnitId 12001 and this unit's buff
				// value 628 is nonzero.
				totalCurePercent += m_Unit.UnitData.GetBuffValue(629);
			}
			
			// 单位本身在自己低血量时受到治疗率
			Fix64 selfLowHpCurePercent = m_Unit.UnitData.GetBuffValue(670);
			
			// 收到的治疗量增加
			if (selfLowHpCurePercent > 0){
				var buffData = m_Unit.BuffComponent.GetBuff(BuffType.CuredAppend);
				// The bonus applies when remaining HP, as a percentage, is at or below the
				// LowHpLine of the CuredAppend buff, e.g. HpPercent 0.3 gives 30, which passes a
				// line of 40.
				totalCurePercent += HpPercent * 100 <= buffData.Other.QueryFix64("LowHpLine").int_value ? selfLowHpCurePercent : 0;
			}
			
			if (fromUnit?.UnitData != null)
			{
				// 施法者 对目标的治疗率提升   我对他增加了治疗量   例如加了 10% 那下面计算的时候 除以的比值就会小一点 扩大了加成率
				totalCurePercent += fromUnit.UnitData.CureTarget;
				
				// 对目标的治疗量增加  率达
				totalCurePercent += fromUnit.UnitData.GetBuffValue(671);
				totalCurePercent += fromUnit.UnitData.GetExtAttrValue(fromUnit.UnitAttr, "ExtCureTarget", m_Unit.UnitData);

				//  我对血量低的 对方怪 增加治疗
				Fix64 targetLowHpCurePercent = fromUnit.UnitData.GetBuffValue(670);
				if (targetLowHpCurePercent > 0){
					var buffData = fromUnit.BuffComponent.GetBuff(BuffType.CuredAppend);
					// Same low-HP test, but it uses the healer's CuredAppend threshold against
					// this unit's own HpPercent.
					totalCurePercent += HpPercent * 100 <= buffData.Other.QueryFix64("LowHpLine").int_value ? targetLowHpCurePercent : 0;
				}
				
				// 对自己的治疗率减免
				if (fromUnit == m_Unit)
				{
					totalCurePercent -= m_Unit.UnitAttr.Get("CureSelfDec");
				}
			}
			

			// 减免量
			Fix64 curePercentAll = m_Unit.UnitData.CureDec;

			// 目标本身受到的治疗减免量
			if (fromUnit?.UnitData != null)
			{
				curePercentAll += fromUnit.UnitData.CureTargetDec;
			}

			// The reduction total is used as a divisor, so it is raised to at least 1.
			if (curePercentAll < 1)
			{
				if (GlobalConstant.PrintBattleLog)
				{
					Log.Error($"{m_Unit.GetName()}  治疗减免比例异常 {curePercentAll}，已修正为1");
				}

				curePercentAll = Fix64.one;
			}

			Fix64 extCure = m_Unit.UnitAttr.Get("FinalCureEx");
			Fix64 extCureDec = m_Unit.UnitAttr.Get("FinalCureDecEx");
			Fix64 realFinalCure = Fix64.one + extCure - extCureDec;
			// Example: cureHp 100, totalCurePercent 1.2, curePercentAll 1.5, FinalCureEx 0.1 and
			// FinalCureDecEx 0 give 100 × 0.8 × 1.1, which is 88.
			cureHp = (cureHp * (totalCurePercent / curePercentAll) * realFinalCure).int_value;

			// LootLife buffs divert a share of the scaled heal to the buff's source, or to the
			// unit named by CustomTargetId, and that share is removed from this unit's heal.
			var lootLife = m_Unit.BuffComponent?.GetBuffList(BuffType.LootLife);
			if (lootLife != null)
			{
				int removeValue = 0;
				for (int i = 0; i < lootLife.Count; i++)
				{
					var buff = m_Unit.BuffComponent?.GetBuff(lootLife[i]);
					if (buff != null && buff.IsActive)
					{
						var unit = buff.FromUnit;
						long customId = buff.Other.QueryLong("CustomTargetId");
						if (customId > 0)
						{
							unit = BattleField.GetUnit(customId);
						}

						if (unit?.LifeComponent != null && unit.BattleData != null)
						{
							Fix64 t = unit.BattleData.QueryFix64("LootTime");
							// Each receiver is fed at most once per second of FixedTime, tracked
							// through LootTime in its own BattleData.
							if (BattleField.FrameTimer.FixedTime - t >= 1)
							{
								unit.BattleData.SetOther("LootTime", (Fix64)BattleField.FrameTimer.FixedTime);
								// Buff Value is a percentage: 20 applied to a heal of 88 gives
								// int_value 17.
								var addValue = ((buff.Value / 100) * cureHp).int_value;
								removeValue += addValue;
								// The receiver's DoCure runs without isReal, so its own cure
								// scaling applies again to the diverted amount.
								unit.LifeComponent.DoCure(addValue, fromUnit, "Loot", sourceReleaseId: sourceReleaseId, sourceBuffData: sourceBuff, sourceEvent: sourceEvent);
							}
						}
					}
				}

				cureHp -= removeValue;
			}

			return cureHp;
		}
		
		
		/// <summary>
		/// 治疗
		/// </summary>
		/// <param name="cureHp">治疗量</param>
		/// <param name="fromUnit">治疗来源</param>
		/// <param name="cureType">治疗类型</param>
		public int DoCure(int cureHp, SubUnit fromUnit, string cureType = "None", bool isReal = false, int skillKind = 0, long sourceReleaseId = -1, BuffData sourceBuffData = null, BattleAnalyticsEvent sourceEvent = null)
		{
			// No healing after the battle is over or after the unit has died.
			if (BattleField.IsOver || m_Unit.IsDie)
			{
				return 0;
			}

			// A "Custom" heal skips the NoCure and OffField checks and is left out of DamageCount
			// statistics.
			bool isCustomHeal = cureType == "Custom";
			if (!isCustomHeal)
			{
				if (m_Unit.BuffComponent.ExistBuff(BuffType.NoCure)) return 0;
				if (m_Unit.BuffComponent.ExistBuff(BuffType.OffField)) return 0;
			}

			// isReal means the amount is already final and skips GetRealCure scaling.
			if (!isReal)
			{
				cureHp = GetRealCure(cureHp, fromUnit, cureType, sourceReleaseId, sourceBuffData, sourceEvent);
			}

			var healEvent = BattleField.BattleInfo.Analytics?.Begin(fromUnit ?? m_Unit, m_Unit, sourceReleaseId, sourceBuffData, sourceEvent);
			if (healEvent != null)
			{
				healEvent.eventType = "heal";
				healEvent.cureType = cureType;
				// Overheal is the part of the heal beyond current lost HP, e.g. lost 30 and heal
				// 50 give 20.
				healEvent.overheal = Math.Max(0L, (long)cureHp - m_CostHp);
				healEvent.splitAvailable = true;
			}

			// realCure starts as the lost HP before the heal and, after the clamp, has the
			// remaining lost HP subtracted, giving the HP actually restored: lost 30 and heal 50
			// yield 30.
			int realCure = m_CostHp;
			m_CostHp -= cureHp;
			var saveOverCure = m_Unit.BuffComponent.GetBuff(BuffType.SaveOverCure);
			if (saveOverCure != null)
			{
				// LastIntValue marks the SaveOverCure buff as used, so only its first heal is
				// checked for overflow, even when that heal does not overflow.
				if (saveOverCure.LastIntValue == 0)
				{
					saveOverCure.LastIntValue = 1;
					if (m_CostHp < 0)
					{
						//增加超治疗buff
						DData data = new DData();
						// Ids are derived from BuffId shifted left by 8 bits, with the child buff
						// at that value plus 1.
						data.SetInt("Id", saveOverCure.BuffId << 8);
						data.Set("BuffType", BuffType.BindBuff);
						data.SetFix64("LastTime", saveOverCure.LastTime);
						
						UnitBuffConfig unitBuffConfig = new UnitBuffConfig();
						unitBuffConfig.Build(data);
						var b = BuffData.Create(unitBuffConfig);
						
						DData data2 = new DData();
						data2.SetInt("Id", (saveOverCure.BuffId << 8) + 1);
						data2.Set("BuffType", BuffType.OverCure);
						data2.Set("MethodTriggerType", MethodTriggerType.AnyHited);
						// While still negative, m_CostHp holds the overflow, so -m_CostHp is the
						// excess heal stored in the OverCure buff (20 in the example above).
						data2.SetFix64("Value", Fix64.New(-m_CostHp));
						
						UnitBuffConfig unitBuffConfig2 = new UnitBuffConfig();
						unitBuffConfig2.Build(data2);
						var b2 = BuffData.Create(unitBuffConfig2);
						
						b.AddSonBuff(b2, false, false);
						SingleComponent<BuffHelper>.Instance.AddBuff(b, m_Unit, null, false);
					}
				}
			}
			
			// The clamp comes after the overflow capture; moved earlier, the overflow would always
			// read as zero.
			m_CostHp = UnityEngine.Mathf.Max(0, m_CostHp);
			realCure -= m_CostHp;
			
			CureHp += realCure;
			LastCureHp = realCure;
			LastCureSkillKind = skillKind;
			m_Unit.UnitData.TempCostHp = m_CostHp;
			
			// 非召唤物和水晶塔的治疗需要跟基地血量联动
			if (m_Unit.UnitData.IsEnemy && !m_Unit.UnitData.IsSummon)
			{
				bool needRefresh = true;
				if (m_Unit.BattleField.BattleKind == BattleKind.Against)
				{
					if(!(m_Unit.UnitData.IsCastleTarget || m_Unit.UnitData.IsCharger))
					{
						needRefresh = false;
					}
				}else if (m_Unit.BattleField.BattleKind >= BattleKind.Max && !m_Unit.IsCastle)
				{
					needRefresh = false;
				}

				if (needRefresh)
				{
					BattleField.RefreshTeamHp(m_Unit.TeamData, -realCure, false);
				}
			}
			
			m_Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.ChangeHp);
			m_Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.Cure);
			if (fromUnit?.UnitData != null)
			{
				SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, fromUnit.Id, m_Unit.Id, MethodTriggerType.CureTarget);
			}
			// Publishes both the HP actually restored and the scaled amount that was requested.
			BattleField.MsgManager.Publish("Cure", m_Unit.Id, realCure, cureHp, cureType);
			RefreshHp();
			BattleField.MsgManager.Publish("BattleUnitHpChangeCheck", fromUnit, m_Unit, -realCure, -cureHp);
			
			if (!isCustomHeal)
			{
				// Records the restored HP against the healer, or against this unit when there is
				// no healer.
				m_Unit.DamageCount(fromUnit ?? m_Unit, realCure, 2, skillKind, healEvent);
			}
			else
			{
				BattleField.BattleInfo.Analytics?.Exclude(healEvent, "custom_heal_not_in_legacy_statistics");
			}
			return realCure;
		}

		/// <summary>
		/// 受到伤害
		/// </summary>
		/// <param name="damage"></param>
		/// <param name="isInt"></param>
		/// <param name="fromUnit"></param>
		public void DoDamage(int damage, out int resDamage, bool isInt = false, SubUnit fromUnit = null, long damageType = 0, bool isCrit = false, BattleAnalyticsEvent analytics = null)
		{
			if (analytics != null) analytics.splitAvailable = true;
			// LastCostHp keeps the raw incoming damage, before mitigation, shield or clamping.
			LastCostHp = damage;
			
			Fix64 damageMitigate = m_Unit.UnitData.GetBuffValue(561);
			// Buff value 561 is a fraction cut from damage dealt by units of another RealCamp,
			// e.g. 0.25 turns 100 into 75.
			if (damageMitigate > 0 && fromUnit != null && fromUnit.UnitData.RealCamp != m_Unit.UnitData.RealCamp)
			{
				var mitigateValue = (damageMitigate * damage).int_value;
				damage -= mitigateValue;
			}
			
			resDamage = 0;
			if(damage <= 0)
				damage = 1;
			// With isInt set, damage skips shields, pre-death triggers and the invincible cap, and
			// the HP bar refresh is treated as an init.
			if (!isInt)
			{
				//普通攻击和反击的伤害没有盾减伤,真是伤害不计算盾
				bool useShield = damageType == 502 || damageType == 12;
				//如果不是普攻,则尝试调用技能上的忽视盾失效
				if (useShield == false && damageType > 9999999 &&
				    false == BattleField.UnAvailableSkill(damageType))
				{
					// Ids above 9999999 are treated as skill release ids and are looked up only if
					// BattleField reports them available.
					var releaseData = BattleField.SkillRelease.Get(damageType);
					var config = releaseData.Query<UnitSkillConfig>("Config");
					if (config.Other.QueryBoolean("IgnoreShield"))
					{
						useShield = true;
					}
				}

				// This first CostShield call is made without isReal and gives the HP portion used
				// to decide the pre-death triggers; the later isReal call gives the damage
				// actually applied.
				var oldHp = useShield ? damage : m_Unit.UnitData.Shield.CostShield(damage, m_Unit, fromUnit,
					damageType: damageType, isCrit: isCrit);
				bool hpUsed = oldHp > 0;
				// 特殊机制并不致死不触发
				if (hpUsed && damageType == 502 && oldHp >= CurHp) {
					hpUsed = false;
				}
				// 触发预致死BUFF
				if (hpUsed)
				{
					if (m_Unit.RefData.IsHero)
					{
						BattleField.MsgManager.Publish("BeforeHeroHurt", fromUnit, m_Unit, damageType, oldHp);
					}

					if (CurHp <= oldHp)
					{
						BattleField.MsgManager.Publish("BattleCheckBeforeHeroDie", fromUnit, m_Unit);
					}

					//检查护盾殿堂致命
					if (CurHp <= oldHp && m_Unit.Invincible == false && m_Unit.KeepAlive == false)
					{
						// The BeforeDead skill runs first, and buff triggers follow only if that
						// skill did not grant invincibility or keep-alive.
						m_Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.BeforeDead, fromUnit);

						//被动技能如果触发了免死 需要重新检查免死焦土状态
						if (!m_Unit.Invincible && !m_Unit.KeepAlive)
						{
							m_Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.BeforeDead, fromUnit);
						}
					}
				}
				
				if (!useShield)
				{
					// resDamage becomes the shield absorbed, measured as remaining shield before
					// the call minus remaining shield after it.
					resDamage = m_Unit.UnitData.Shield.TotalRemainShield;
					damage = m_Unit.UnitData.Shield.CostShield(damage, m_Unit, fromUnit, isReal: true, damageType, isCrit: isCrit);
					resDamage -= m_Unit.UnitData.Shield.TotalRemainShield;
					if (analytics != null) analytics.shieldDamage = Math.Max(0, resDamage);

					if (resDamage > 0)
					{
						m_Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.Shield);
					}
				}

				//无敌状态， 保持领悟 也是类似机制,可以存活1秒
				if (m_Unit.Invincible || m_Unit.KeepAlive)
				{
					// Invincible or keep-alive units keep at least 1 HP: CurHp 50 and damage 80
					// give 49.
					if (CurHp <= damage)
						damage = CurHp - 1;
				}
			}
			
			if (damage > 0)
			{
				int oldHp = m_CostHp;
				// The sum is taken in long to avoid int overflow, then clamped to MaxHp; anything
				// above it is reported as overkill.
				long newCostHp = (long)m_CostHp + damage;
				m_CostHp = newCostHp > MaxHp ? MaxHp : (int)newCostHp;
				m_Unit.UnitData.TempCostHp = m_CostHp;
				int hpDamage = m_CostHp - oldHp;
				if (analytics != null) analytics.overkill = Math.Max(0L, newCostHp - MaxHp);

				m_Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.ChangeHp);
				
				//无敌状态， 保持领悟 也是类似机制,可以存活1秒
				if (m_Unit.Invincible || m_Unit.KeepAlive)
				{
					if (CurHp <= 0)
					{
						// A second guard: if HP still reached zero, lost HP is set back to MaxHp -
						// 1 and the reported HP damage drops by one.
						m_CostHp = MaxHp - 1;
						m_Unit.UnitData.TempCostHp = m_CostHp;
						hpDamage = Math.Max(0, hpDamage - 1);
					}
				}

				// oldHp is reused as the HP actually lost, so resDamage ends as shield absorbed
				// plus HP lost.
				oldHp = m_CostHp - oldHp;
				resDamage += oldHp;
				if (analytics != null)
				{
					analytics.hpDamage = Math.Max(0, hpDamage);
					analytics.unclassifiedDamageDelta = oldHp - analytics.hpDamage;
				}
				m_Unit.SendCostHp(oldHp);
				RefreshHp(isInt);
				if (oldHp != 0)
				{
					BattleField.MsgManager.Publish("BattleUnitHpChangeCheck", fromUnit, m_Unit, oldHp, oldHp);
				}
			}
		}
		
		/// <summary>
		/// 刷新单位血量
		/// </summary>
		public void FillHp()
		{
			// Resets lost HP and heal totals, but does not fire ChangeHp triggers or send a team
			// HP delta.
			m_CostHp = 0;
			CureHp = 0;
			LastCureHp = 0;
			m_Unit.UnitData.TempCostHp = 0;
			
			RefreshHp();
		}

		/// <summary>
		/// 直接修改当前剩余血量
		/// </summary>
		/// <param name="hp"></param>
		/// <param name="isRelive"></param>
		/// <param name="display"></param>
		/// <param name="checkDie"></param>
		public void FixHp(int hp, bool isRelive = false, bool display = true, bool checkDie = false)
		{
			// Values above MaxHp are capped; lower values are used as given.
			if (hp > MaxHp)
			{
				hp = MaxHp;
			}

			int hpDamage;
			if (isRelive)
			{
				// On relive, the change is reported as a heal of the full new HP, as if starting
				// from zero.
				hpDamage = -hp;
			}
			else
			{
				// The change equals new lost HP minus old lost HP: MaxHp 100, HP 60 set to 80
				// gives -20, so negative means healing.
				hpDamage = MaxHp - hp - m_CostHp;
			}

			m_CostHp = MaxHp - hp;
			m_Unit.UnitData.TempCostHp = m_CostHp;
			
			// Unlike DoCure, heroes are excluded here and there is no Against rule.
			if (m_Unit.UnitData.IsEnemy && !m_Unit.UnitData.IsSummon && !m_Unit.UnitData.IsHero)
			{
				bool needRefresh = true;
				if (m_Unit.BattleField.BattleKind >= BattleKind.Max && !m_Unit.IsCastle)
				{
					needRefresh = false;
				}

				if (needRefresh)
				{
					BattleField.RefreshTeamHp(m_Unit.TeamData, hpDamage, false);
				}
			}

			m_Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.ChangeHp);
			
			// With display false, the bar refresh is treated as an init.
			RefreshHp(!display);
			if (hpDamage != 0)
			{
				BattleField.MsgManager.Publish("BattleUnitHpChangeCheck", m_Unit, m_Unit, hpDamage, hpDamage);	
			}
			
			if (checkDie)
			{
				if (CurHp <= 0)
				{
					m_Unit.ForceDead(m_Unit.Id, 501);
				}
			}
		}

		public void FixHpPercent(int percent, bool isRelive = false, bool display = true)
		{
			// Integer math: MaxHp 250 at 33 percent gives 8250 / 100 = 82, and 0 percent kills the
			// unit because checkDie is always true here.
			int hp = MaxHp * percent / 100;
			FixHp(hp, isRelive, display, true);
		}
		

		/// <summary>
		/// 刷新血量
		/// </summary>
		/// <param name="isInit"></param>
		private void RefreshHp(bool isInit = false, bool containEnemy = false)
		{
			// The bar is refreshed before the enemy early return, so enemies still get their bar
			// updated.
			RefreshBlood((float)CurHp / MaxHp, !isInit);
			//唤灵对方单位不用缓速联动
			if (m_Unit.UnitData == null || (!containEnemy && m_Unit.IsEnemy))
			{
				return;
			}
			//联动血量需求   战斗类型等于7联动战斗中 敌人也会刷新自己的血量
			if (m_Unit.IsCastleTarget || m_Unit.UnitData.IsCharger)
			{
				// Castle targets and chargers refresh team HP with a zero delta, so the team total
				// is recomputed without adding a change.
				BattleField.RefreshTeamHp(m_Unit.TeamData, 0, isInit);
			}
		}

		/// <summary>
		/// 存活时间任务
		/// </summary>
		private async ETVoid DoSurviveTask()
		{
			// Only units with a limited lifetime drain; a running task is stopped before a new
			// token source is made, so one task is active at a time.
			if (m_Unit.UnitData.ExistLiveTime == false)
			{
				return;
			}

			StopSurviveTask();
			
			m_SurviveCancel = Create<BattleCancellationTokenSource>(BattleField);

			bool noLifeHp = m_Unit.BattleData.QueryBoolean("NoLifeHp");

			Fix64 surviveCost = Fix64.zero;
			int lastLifeCost = 0;
			Fix64 passTime = Fix64.zero;
			// A false result from WaitAsync ends the task, which is how StopSurviveTask
			// cancellation takes effect.
			if (!await m_Unit.BattleField.FrameTimer.WaitAsync(0, m_SurviveCancel.Token))
			{
				return;
			}
			
			
			while (true)
			{
				if (m_Unit.IsDie || m_Unit.UnitData.TeamData == null || m_Unit.UnitData.TeamData.IsDisposed)
				{
					StopSurviveTask();
					break;
				}
				passTime += 0.2f;
				var liveTime = m_Unit.UnitData.LifeTime;
				// Each tick drains 0.2 / LifeTime of MaxHp: MaxHp 100 and LifeTime 10 give 2 HP
				// per tick.
				Fix64 ratio = liveTime > 0 ? 0.2f / liveTime : Fix64.zero;
				
				surviveCost += ratio * MaxHp;
				// Fractions carry over: at 0.6 per tick, accumulated 0.6, 1.2, 1.8 and 2.4 apply
				// 0, 1, 0 and 1 HP.
				var curCost = surviveCost - lastLifeCost;
				int intCost = curCost.int_value;
				
				if (intCost > 0)
				{
					lastLifeCost += intCost;
					if (noLifeHp)
					{
						// With NoLifeHp, no damage is dealt and the unit is forced dead once the
						// accumulated drain reaches MaxHp.
						if (surviveCost >= MaxHp)
						{
							m_Unit.ForceDead(0, 999);
							StopSurviveTask();
							break;
						}
					}
					else
					{
						DoDamage(intCost, out int _);
					}
				}

				// At battle end a living unit is set Idle and the drain stops.
				if (BattleField.State >= BattleState.End)
				{
					if (!m_Unit.IsDie)
					{
						m_Unit?.SetUnitState(UnitState.Idle);
					}

					StopSurviveTask();
					break;
				}

				if (m_Unit.UnitData != null)
				{
					// The unit dies when lost HP reaches the maximum or when the battle is no
					// longer running.
					if (m_CostHp >= MaxHp || !m_Unit.BattleField.InBattle)
					{
						m_CostHp = MaxHp;
						m_Unit.UnitData.TempCostHp = m_CostHp;
						m_Unit.Dying(m_CostHp, false);
						StopSurviveTask();
						break;
					}
				}

				if (!await m_Unit.BattleField.FrameTimer.WaitAsync(0, m_SurviveCancel.Token))
				{
					break;
				}
			}
		}

		private void StopSurviveTask()
		{
			if (m_SurviveCancel != null)
			{
				m_SurviveCancel.Cancel();
				// Cleared after cancel so the next DoSurviveTask creates a fresh token source.
				m_SurviveCancel = null;
			}
		}

		public void RefreshBlood(float percent, bool isMove)
		{
		}

		public void RefreshBloodColor()
		{
		}
	}
}
