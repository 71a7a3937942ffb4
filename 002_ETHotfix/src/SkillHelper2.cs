/*
 * Carries on the same skill helper with methods that work from SkillData and release ids. PreSkill
 * plays the cast animation and announces the release. Crit, extra damage and effect multipliers
 * are worked out per hit, and one-shot buff values are cached in the main release's data so that a
 * cast uses each of them once. Target lists are gathered, trimmed around castle guards, sorted by
 * AI and skill sort, and cut by requirements, while site, selection and area tests judge single
 * units. WaitFlag and WaitTask poll once per frame until their condition holds or the release is
 * gone.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	public partial class SkillHelper : SingleComponent<SkillHelper>
	{
		//技能前摇：播放施法动作，等待动作时间后通知释放
		public async ETTask PreSkill(BaseBattleField battleField, long releaseID)
		{
			// Only wave 1 plays the animation. The release is retained while it plays and released
			// in its completion callback. After waiting SkillAnimTime, when that is over 0.05, it
			// publishes OnReleaseSkill for main skills or OnReleaseShapeSkill for castle units.
			if (battleField.UnAvailableSkill(releaseID)) return;
			DData releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			int wave = releaseData.QueryInt("Wave", 0);
			Fix64 animTime = skillData.SkillAnimTime;
			if (skillData.CanPlaySkillAnim && wave == 1)
			{
				skillData.BattleField.SkillRelease.RefRetain(releaseID, 1);
				UnitState state = (UnitState)(skillData.Config.AttackAnim == 0 ? (int)UnitState.Skill : skillData.Config.AttackAnim);
				// States of 100 or more are played as the Skill state, with their name stored in
				// Motion_Skill and cleared again when the animation ends.
				bool isTempAnim = (int)state >= 100;
				if (isTempAnim)
				{
					skillData.Unit.BattleData.SetOther("Motion_Skill", state.ToString());
					state = UnitState.Skill;
				}
				skillData.Unit.SetUnitState(state, () =>
				{
					if (battleField.UnAvailableSkill(releaseID)) return;
					if (isTempAnim)
					{
						skillData.Unit.BattleData.SetOther("Motion_Skill", string.Empty);
					}
					// Unless HoldAnim is set, the unit goes back to Idle when the animation
					// finishes.
					if (!skillData.Other.QueryBoolean("HoldAnim", false))
					{
						skillData.Unit.SetUnitState(UnitState.Idle, null, true, 1f);
					}
					skillData.BattleField.SkillRelease.RefRelease(releaseID);
				}, true, 1f);
			}
			if (animTime > (Fix64)0.05)
			{
				// When the wait returns false, or the release is gone afterwards, nothing is
				// announced.
				bool ret = await skillData.BattleField.FrameTimer.WaitAsync(animTime.MicroSec());
				if (!ret) return;
				if (battleField.UnAvailableSkill(releaseID)) return;
			}
			if (skillData.IsMainSkill)
			{
				skillData.BattleField.MsgManager.Publish("OnReleaseSkill", releaseID);
			}
			else if (skillData.Unit.UnitData.IsCastle)
			{
				skillData.BattleField.MsgManager.Publish("OnReleaseShapeSkill", releaseID);
			}
		}


		public void PlayReleaseView(SkillData skillData)
		{
		}

		/// <summary>
		/// A caster without unit data cannot crit.
		/// </summary>
		public bool GetIsCrit(SkillData skillData, SubUnit target, long releaseID)
		{
			if (skillData.Unit?.UnitData == null) return false;
			return this.GetIsCrit(skillData.Unit, skillData.Config, target, releaseID);
		}

		public bool GetIsCrit(SubUnit fromUnit, UnitSkillConfig skillConfig, SubUnit target, long releaseID)
		{
			// A skill with SkillCrit rolls 0–99 against it, so SkillCrit 25 crits on 25 of the 100
			// values. If that roll fails or SkillCrit is unset, the caster's own crit roll
			// decides.
			if (target == null || target.IsDie) return false;
			//目标状态可以被重置
			bool isCrit = false; //当前技能暴击
			if (skillConfig.SkillCrit > 0)
			{
				//当前技能的暴击，主要用于配置表中上帝之手类技能
				isCrit = target.BattleField.BattleInfo.FightRandom.Next(100) < skillConfig.SkillCrit;
			}
			if (!isCrit)
			{
				//单位的暴击机制在单位自己身上
				isCrit = fromUnit.GetIsCrit(target.Id, releaseID);
			}
			return isCrit;
		}

		//获取目标额外伤害比例,包含特殊技能目标强化
		public Fix64 GetExtDamage(SkillData skillData, SubUnit target, long releaseID)
		{
			// SkillData version of the multiplier built for behaviour trees. It needs both the
			// release and its main release to be available, keeps repeat-target marks in the main
			// release's data, and adds SkillTargetExtDamage buffs on the caster that grow with the
			// target's missing HP.
			if (target == null || target.IsDie) return Fix64.one;

			var battleField = skillData.BattleField;
			if (battleField.UnAvailableSkill(releaseID)) return Fix64.one;
			var releaseData = battleField.SkillRelease.Get(releaseID);

			//主技能因为释放很短的时间都会被移除
			long mainIID = releaseData.QueryLong("MainIID");
			// When the main release is gone the multiplier is 1.
			if (battleField.UnAvailableSkill(mainIID)) return Fix64.one;
			var mainData = battleField.SkillRelease.Get(mainIID);

			Fix64 extDamage = Fix64.one;
			if(skillData.Config.SkillType != SkillType.Shoot &&
				skillData.Config.DeepToLowHp > 0 && target.LifeComponent != null && 
				target.HpPercent <= skillData.Config.DeepToLowHp/Fix64.hundred)
			{
				extDamage += skillData.Config.DeepToLowHpValue/100f;

			}
			//敌方目标是飞行 且技能开启攻击飞行+跌伤
			if (target.UnitData.Site == 2 && skillData.Config.AirDamagePercent > 0)
			{
				extDamage += skillData.Config.AirDamagePercent/ Fix64.hundred;
			}
			if (target.UnitData.IsCastle && skillData.Config.CastleDamagePercent > 0)
			{
				extDamage += skillData.Config.CastleDamagePercent/ Fix64.hundred;
			}
			//主公技伤害加成
			if (target.IsLord)
			{
				extDamage += skillData.Unit.UnitData.LordSkillDamage;
			}

			//召唤物增加额外伤害
			if (target.IsSummon)
			{
				//季霓裳 月露水被动
				Fix64 summonTargetDamage = skillData.GetOtherValue("SummonTargetDamage");
				extDamage += summonTargetDamage;
			}

            //BOSS附加伤害突出
            if (target.IsBoss)
            {
                //T0017打BOSS的额外加成
                var otherDamge = skillData.GetOtherValue("BossTargetDamage");
                extDamage += otherDamge;
            }

            //效果类加成
            extDamage += this.GetEffectValue(skillData.BattleField, releaseID, target) - Fix64.one;

			//T0061 狂暴技能追击效果强化
			var buffList = skillData.Unit.BuffComponent?.GetBuffList(BuffType.SkillTargetExtDamage);
			if (buffList != null)
			{
				for (int i = 0; i < buffList.Count; i++)
				{
					var buff = skillData.Unit?.BuffComponent?.GetBuff(buffList[i]);
					if (buff != null && buff.IsActive)
					{
						Fix64 limit = buff.Other.QueryFix64("DamageLimit");
						if (limit > 0)
						{
							// One step per DamageLimit percent of missing HP, each worth
							// buff.Value percent, times the stack count for Multiple buffs.
							// Example: a target at 0.35 HP with limit 20 and value 10 gives 0.65 /
							// 0.2 = 3 steps, which adds 0.3.
							int getLimitTime = ((1 - target.HpPercent) / (limit / Fix64.hundred)).int_value;
							Fix64 temp = getLimitTime * (buff.Value / Fix64.hundred);
							if (buff.Multiple)
							{
								temp *= buff.RefCounter.RefCount;
							}
							if (temp > Fix64.zero)
							{
								extDamage += temp;
								if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && battleField.EnableLog)
								{
									Log.Info($"目标血量比例{limit}%额外技能伤害比例 [{temp}] : 层数|{getLimitTime} * 值|{buff.Value / Fix64.hundred}");
								}
							}
						}
					}
				}
			}

			//竞技场特殊处理
			if (skillData.BattleType == BattleType.Ladder && skillData.Config.LadderDamage > 0)
			{
				extDamage *= skillData.Config.LadderDamage;
			}

			//T0059 避免攻击相同目标伤害减弱
			Fix64 temp2 = skillData.GetOtherValue("SameSkillDec");
			if (temp2 > 0)
			{
				var key = SimpleString.GetString("HadAtkTarget", target.Id);
				var usedTarget = mainData.QueryBoolean(key, false);
				if (usedTarget)
				{
					extDamage *= temp2;
				}
				mainData.SetBoolean(key, true);
			}

			//追击爆炸:受到攻击目标血量范围突破
			if (skillData.Config.MainID == 1300504 && target.BuffComponent.ExistBuff(BuffType.MutinyBoom))
			{ //追击爆炸主目标一定是死的（能巧用）
				var buff = target.BuffComponent.GetBuff(BuffType.MutinyBoom); //获取追击标记
				if (buff != null)
				{
					Fix64 hpLimitHurt = target.UnitData.GetBuffValue((int)BuffType.MutinyBoomHp);
					if (hpLimitHurt > 0)
					{
						extDamage *= hpLimitHurt;
					}
				}
			}

			return extDamage;
		}

		//获取目标额外伤害比例,包含特殊技能目标强化
		public Fix64 GetEffectValue(BaseBattleField battleField, long releaseID, SubUnit target = null)
		{
			// Effect multiplier for main skills and the skills they refer to; it is 1 otherwise or
			// when the release or its main release is gone. MainSkillEffectUp, NarcissusBless,
			// ElectricReturn and the permanent MainSkillEffAttr are added. The emblem and down
			// penalties then multiply by 1 minus their fraction, floored at 0. Each one-shot value
			// is cached in the main release data, so every hit of a cast sees the same value.
			// Example: 1 + 0.2 + 0.1 = 1.3, times (1 - 0.5) gives 0.65.
			if (battleField.UnAvailableSkill(releaseID)) return Fix64.one;
			var releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			Fix64 effectValue = Fix64.one; //效果强化属性
			//敌我双方不满足,不进效果强化
			if (!skillData.IsMainSkill && !skillData.IsMainRefSkill)
			{
				return effectValue;
			}

			//主技能效果类加成（怨女的烈火等等）
			long mainIID = releaseData.QueryLong("MainIID");
			if (battleField.UnAvailableSkill(mainIID)) return Fix64.one;
			var mainData = battleField.SkillRelease.Get(mainIID);
			if (!mainData.ContainsKey("_MainSkillEffect"))
			{
				// A result that is not positive is not cached, so the next hit calls UseBuff
				// again.
				Fix64 skillEffectUp = skillData.Unit.BuffComponent.UseBuff(BuffType.MainSkillEffectUp, false);
				if (skillEffectUp > Fix64.zero)
				{
					mainData.SetFix64("_MainSkillEffect", skillEffectUp);
				}
			}
			effectValue += mainData.QueryFix64("_MainSkillEffect");

			//几呐芦荟护佑
			if (!mainData.ContainsKey("NarcissusBless"))
			{
				var buff = skillData.Unit.BuffComponent.GetBuff(BuffType.NarcissusBless);
				if (buff != null)
				{
					mainData.SetFix64("NarcissusBless", buff.Value / Fix64.hundred);
					buff.LastIntValue++;
					if (buff.LastIntValue >= buff.MaxCount)
					{
						buff.Dispose();
					}
				}
			}
			effectValue += mainData.QueryFix64("NarcissusBless");

			//武器强化
			if (!mainData.ContainsKey("ElectricReturn"))
			{
				var buff = skillData.Unit.BuffComponent?.GetBuff(BuffType.ElectricReturn);//效果强化
				if (buff != null)
				{
					if(buff.Value > 0)
						mainData.SetFix64("ElectricReturn", buff.Value / Fix64.hundred);
					buff.Dispose();
				}
			}
			effectValue += mainData.QueryFix64("ElectricReturn");

			//主动技能效果改变（永久）
			effectValue += skillData.Unit?.UnitAttr?.Get("MainSkillEffAttr") ?? 0;

			//效果强化
			if (!mainData.ContainsKey("_MainSkillEffectEmblem"))
			{
				// The emblem value moves from the unit into this cast: it is zeroed on the unit
				// and cached as a fraction, even when it is 0, so one cast uses it up.
				Fix64 emblemEffectUp = skillData.Unit.BattleData.QueryFix64("MainSkillEffectEmblem");
				if (emblemEffectUp > Fix64.zero)
				{
					skillData.Unit.BattleData.SetOther("MainSkillEffectEmblem", Fix64.zero);
				}
				mainData.SetFix64("_MainSkillEffectEmblem", emblemEffectUp / Fix64.hundred);
			}
			//折损值
			effectValue *= Fix64.Max(Fix64.zero,1 - mainData.QueryFix64("_MainSkillEffectEmblem"));
			// Before the down value is read, MainSkillEffectDownEffect buffs are removed from the
			// caster.
			if (!mainData.ContainsKey("_MainSkillEffectDown"))
			{
				//效果折损移除旧的效果折损BUFF
				skillData.Unit?.BuffComponent?.RemoveBuffByType(BuffType.MainSkillEffectDownEffect);
				Fix64 emblemEffectUp = skillData.Unit.BattleData.QueryFix64("MainSkillEffectDown");
				if (emblemEffectUp > Fix64.zero)
				{
					skillData.Unit.BattleData.SetOther("MainSkillEffectDown", Fix64.zero);
				}
				mainData.SetFix64("_MainSkillEffectDown", emblemEffectUp / Fix64.hundred);
			}
			//折损值
			effectValue *= Fix64.Max(Fix64.zero, 1 - mainData.QueryFix64("_MainSkillEffectDown"));
			return effectValue;
		}

		/// <summary>
		/// Life-time multiplier for summon skills: 1 plus a cached SummonTime buff, reduced by the
		/// same emblem and down fractions as GetEffectValue. It shares their cache keys, so
		/// whichever method runs first for a cast takes the unit's values. Here the emblem value is
		/// cached only when positive.
		/// </summary>
		public Fix64 GetExSummonTime(BaseBattleField battleField, long releaseID, SubUnit target = null)
		{
			if (battleField.UnAvailableSkill(releaseID)) return Fix64.one;
			var releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			Fix64 effectValue = Fix64.one;
			if (skillData.Config.SkillType != SkillType.Summon || skillData.Unit?.BuffComponent == null)
			{ //召唤物召唤（可选择读timer,最终也是读的logicT 注意）
				return effectValue;
			}
			long mainIID = releaseData.QueryLong("MainIID");
			if (battleField.UnAvailableSkill(mainIID)) return Fix64.one;
			var mainData = battleField.SkillRelease.Get(mainIID);
			if (!mainData.ContainsKey("_SummonTime"))
			{ //阿拉丁属性大师时间延长ue
				Fix64 skillEffectUp = skillData.Unit.BuffComponent.UseBuff(BuffType.SummonTime, false);
				if (skillEffectUp > Fix64.zero)
				{
					mainData.SetFix64("_SummonTime", skillEffectUp);
				}
			}
			effectValue += mainData.QueryFix64("_SummonTime");
			//加算效果强化的处理2019.3
			if (!mainData.ContainsKey("_MainSkillEffectEmblem"))
			{
				Fix64 emblemEffectUp = skillData.Unit.BattleData.QueryFix64("MainSkillEffectEmblem");
				if (emblemEffectUp > Fix64.zero)
				{
					skillData.Unit.BattleData.SetOther("MainSkillEffectEmblem", Fix64.zero);
					mainData.SetFix64("_MainSkillEffectEmblem", emblemEffectUp / Fix64.hundred);
				}
			}
			//折损值
			effectValue *= Fix64.Max(Fix64.zero, 1 - mainData.QueryFix64("_MainSkillEffectEmblem"));
			if (!mainData.ContainsKey("_MainSkillEffectDown"))
			{
				Fix64 emblemEffectUp = skillData.Unit.BattleData.QueryFix64("MainSkillEffectDown");
				if (emblemEffectUp > Fix64.zero)
				{
					skillData.Unit.BattleData.SetOther("MainSkillEffectDown", Fix64.zero);
				}
				mainData.SetFix64("_MainSkillEffectDown", emblemEffectUp / Fix64.hundred);
			}
			//折损值
			effectValue *= Fix64.Max(Fix64.zero, 1 - mainData.QueryFix64("_MainSkillEffectDown"));

			return effectValue;
		}

		/// <summary>
		/// Returns true when target must be left alone: a missing input or release, a dead target
		/// unless isDie is set, a castle with race None, the wrong camp, a guard of a team with a
		/// battle bottom for enemy skills, or a failed site or requirement check.
		/// </summary>
		public bool IsEnemyDisable(SkillData skillData, SubUnit target, long releaseID, bool isDie = false)
		{
			if (skillData == null || target == null)
			{
				return true;
			}
			BaseBattleField battleField = skillData.BattleField;
			if (battleField.UnAvailableSkill(releaseID))
			{
				return true;
			}
			if (!isDie && target.IsDie) //目标已经死了，行为将继续传递(弹射类)
			{
				return true;
			}
			if (target.IsCastle && target.RefData.UnitRace == UnitRace.None)//攻城槌不接受伤害判定
			{
				return true;
			}

			if (!skillData.CheckCamp(target.TeamData))
			{
				return true;
			}
			bool isEnemy = skillData.Config.IsEnemy;
			if (isEnemy && target.IsGuard && target.TeamData.ExistBattleBottom()) //怪有索降，无视袭击者的行为，无法攻击到驾驶员藏在内部的攻击者
			{
				return true;
			}
			if (!this.IsSatisfySite(skillData.Unit, skillData.Config.SkillSite, target)
				|| !this.IsSatisfyRequire(skillData, target))
			{
				return true;
			}
			return false;
		}

		public void EmptyDie(SubUnit unit, Action action)
		{
			action?.Invoke();
		}

		/// <summary>
		/// Reads the release's skill data and builds its filtered target list.
		/// </summary>
		public LongArray GetSkillUnits(BaseBattleField battleField, long releaseID)
		{
			DData releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			return this.GetSkillUnits(skillData);
		}

		private LongArray GetSkillUnits(SkillData skillData)
		{
			// Candidates come from the enemy or own camp by site, including dead units when
			// SelectDieTarget is set, and then go through CheckTargets.
			BattleCamp camp = skillData.Config.IsEnemy ? skillData.EnemyCamp : skillData.BattleCamp;
			bool selectDie = skillData.Other.QueryBoolean("SelectDieTarget");
			LongArray result = skillData.BattleField.BattleUnit.GetUnitBySkillSite(camp,
				skillData.Config.SkillSite, skillData.Unit, selectDie);
			this.CheckTargets(result, skillData);
			return result;
		}

		/// <summary>
		/// Filters and orders units in place. Damage skills facing a team with a battle bottom drop
		/// its guards. Otherwise area skills facing castle teams get castle floors added by site:
		/// land adds floors 2 and 3, air adds floor 1, and a lone guard chosen by a Target skill is
		/// replaced by all three floors. The list is then sorted, units that fail the requirement
		/// are removed, and Mutiny drops one random target.
		/// </summary>
		public void CheckTargets(LongArray units, SkillData skillData)
		{
			bool isGuard = false;
			if (units.Count > 0 && skillData.IsDamageSkill && ! skillData.Other.QueryBoolean("NoFilterGuard", false) && skillData.Config.SkillSite != SkillSite.Self)
			{
				// The check looks only at the team of the first unit.
				var unit = skillData.BattleField.GetUnit(units[0]);
				isGuard = unit?.TeamData?.ExistBattleBottom() == true;
			}
			if (isGuard)
			{ 
				//枯燥操命令:怪物索降时排除掉无法索降的对象
				units.Filter(id =>
				{
					var unit = skillData.BattleField.GetUnit(id);
					return unit != null && !unit.IsGuard;
				});
			}
			else if (skillData.Config.SkillScope > SkillScope.Single && skillData.Unit != null)
			{
				bool existTargetGuard = false;
				if (skillData.Config.SkillSite == SkillSite.Target && units.Length == 1)
				{
					var unit = skillData.BattleField.GetUnit(units[0]);
					if (unit != null && unit.IsGuard)
					{
						units.Clear();
						existTargetGuard = true;
					}
				}
				var castleList = skillData.BattleField.GetCampTeamsByUnit(skillData.Config.IsEnemy, skillData.Unit);
				for (int i = 0; i < castleList.Count; i++)
				{
					var castle = castleList[i];
					if (castle == null || ! castle.IsCastle) continue;
					bool isLand = false;
					bool isAir = false;
					switch (skillData.Config.SkillSite)
					{
						case SkillSite.Land:
							isLand = true;
							break;
						case SkillSite.Air:
							isAir = true;
							break;
						case SkillSite.Target:
							if (existTargetGuard)
							{
								isAir = true;
								isLand = true;
							}
							break;
					}
					if (isLand)
					{
						castle.GetBattleFloorUnits(2,false,units);
						castle.GetBattleFloorUnits(3,false,units);
					}
					if (isAir)
					{
						castle.GetBattleFloorUnits(1,false,units);
					}
				}
			}
			// With SkillCount 0 this is the length before requirement filtering.
			int skillCounter = skillData.SkillCount > 0 ? skillData.SkillCount : units.Length;
			UnitAI unitAi = skillData.Config.UnitAI;
			if (skillData.Config.IsRandom)
			{
				unitAi = UnitAI.Random;
			}
			SkillSort skillSort = (SkillSort)skillData.Other.QueryInt("SkillSort", (int)SkillSort.None);
			this.SortAI(units, unitAi, skillSort, skillData.Unit, skillData.Unit?.Position ?? Fix3.zero);
			bool fitted = false; //是否需要过滤
			for (int i = units.Length - 1; i >= 0; i--)
			{
				SubUnit unit = skillData.BattleField.GetUnit(units[i]);
				//校验技能需求
				if (!this.IsSatisfyRequire(skillData, unit))
				{
					units.RemoveAt(i);
					fitted = true;
					if (SkillRequire.ExcludeSelf == skillData.Config.SkillRequire) break;
				}
			}
			if (fitted) units.Refresh();
			SkillRequire temp = skillData.Config.SkillRequire;
			if (temp == SkillRequire.Mutiny && units.Length > 1 && units.Length <= skillCounter)
			{
				//至少保留一个可以攻击的对象
				units.RemoveAt(skillData.Unit?.Random.Next(0, units.Length) ?? 0);
			}
		}

		//技能目标的ai排序功能
		public void SortAI(LongArray units, UnitAI unitAi, SkillSort skillSort, SubUnit fromUnit, Fix3 checkPos)
		{
			// Orders units in place. Random shuffles them with the battle's fight random. For any
			// other AI, if the caster has an appoint skill and its team still holds the appointed
			// unit, units with that UnitId go first and the normal sorts are skipped. Otherwise
			// DoSort applies the AI from the caster's compare position, and AfterSort then applies
			// the skill sort. With AI None only the skill sort runs, from position zero.
			if (units == null || fromUnit == null || units.Count == 0) return;
			var battleField = fromUnit.BattleField;
			Fix3 fromPos = Fix3.zero;

			bool unitSort = true;
			if (unitAi == UnitAI.Random)
			{
				battleField.BattleInfo.FightRandom.Disorder(units);
			}
			else if (unitAi != UnitAI.None)
			{
				//指定targetid优先使用逆天剑，怪物有充能瓶优先
				int temp = 0;
				// IsCanAppoint writes the skill id into temp, and the team is then asked whether
				// it has an appointed unit for that skill.
				if (IsCanAppoint(fromUnit.UnitData, ref temp) && fromUnit.UnitData.TeamData.IsHaveSkillAppoint(temp)) //英雄被动召唤物特殊处理
				{
					long id = fromUnit.UnitData.TeamData.GetSkillAppointUnit(temp);
					int tempUnidId = fromUnit.UnitData.TeamData.GetUnit(id)?.UnitId ?? 0;
					if (fromUnit.UnitData.TeamData.HasUnit(id))
					{
						SortHelper.SortQ(units, (long _id) => { return AppointSort(battleField, _id, tempUnidId); }, true);
						unitSort = false;
					}
				}
				if (unitSort)
				{
					fromPos = fromUnit.GetComparePos();
					this.DoSort(battleField, units, unitAi, fromUnit, fromPos, checkPos);
				}
			}
			if (unitSort && skillSort != SkillSort.None)
			{
				this.AfterSort(battleField, units, skillSort, fromPos, fromUnit);
			}
		}

		//比较器，延意与此比较器一致，很多技能需要使用到它，它主要使用在一些角色（会随时改变角色自身的种族属性）延意会改变角色种族属性
		public static int CompareDamagePriority(
			System.Int64 leftDamage, System.Int32 leftAttack,
			System.Int64 rightDamage, System.Int32 rightAttack)
		{
			// Higher damage goes first, with ties broken by higher attack, and a negative result
			// puts left first. Example: left 500 against right 300 gives -1.
			int result = rightDamage.CompareTo(leftDamage);
			return result == 0 ? rightAttack.CompareTo(leftAttack) : result;
		}

		public static int CompareHpPercentPriority(Fix64 left, Fix64 right, bool lowest)
		{
			// Returns -1 when left goes first, which is the lower HP percent when lowest is set
			// and the higher otherwise; equal values give 0.
			if (left == right)
			{
				return 0;
			}

			bool leftWins = lowest ? left < right : left > right;
			return leftWins ? -1 : 1;
		}

		public static bool IsStrictlyBelowHpPercent(Fix64 hpPercent, Fix64 thresholdPercent)
		{
			// thresholdPercent is a percentage: 30 accepts HP below 0.3 but not exactly 0.3.
			return hpPercent < thresholdPercent / Fix64.hundred;
		}

		/// <summary>
		/// The comparers are stored once as static delegates; passing a method group directly would
		/// create a new delegate on every call.
		/// </summary>
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_NearLowHpSort = BattleCompareUtil.NearLowHpSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_NearSort = BattleCompareUtil.NearSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_SmallSkillCDSort = BattleCompareUtil.SmallSkillCDSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIFlyScoreSort = BattleCompareUtil.UnitAIFlyScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIHighAtkScoreSort = BattleCompareUtil.UnitAIHighAtkScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIHighDamageAttackScoreSort = BattleCompareUtil.UnitAIHighDamageAttackScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIHighDamageScoreSort = BattleCompareUtil.UnitAIHighDamageScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIHighHpScoreSort = BattleCompareUtil.UnitAIHighHpScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIHighMagicAtkScoreSort = BattleCompareUtil.UnitAIHighMagicAtkScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIHighMaxHpScoreSort = BattleCompareUtil.UnitAIHighMaxHpScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIHighPhysicsAtkScoreSort = BattleCompareUtil.UnitAIHighPhysicsAtkScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAILowHpScoreSort = BattleCompareUtil.UnitAILowHpScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitAIMageSort = BattleCompareUtil.UnitAIMageSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitBossScoreSort = BattleCompareUtil.UnitBossScoreSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitFarCompleteCooldownSort = BattleCompareUtil.UnitFarCompleteCooldownSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitLowResSort = BattleCompareUtil.UnitLowResSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_UnitNearCompleteCooldownSort = BattleCompareUtil.UnitNearCompleteCooldownSort;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_Unit_AI_Castle = BattleCompareUtil.Unit_AI_Castle;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_Unit_AI_DieTime = BattleCompareUtil.Unit_AI_DieTime;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_Unit_AI_HighFloor = BattleCompareUtil.Unit_AI_HighFloor;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_Unit_AI_LeaderLowHp = BattleCompareUtil.Unit_AI_LeaderLowHp;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_Unit_AI_LowFloor = BattleCompareUtil.Unit_AI_LowFloor;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_Unit_AI_LowHpPercent = BattleCompareUtil.Unit_AI_LowHpPercent;
		private readonly static Func<BaseBattleField, long, SubUnit, Fix3, bool, ulong> s_Unit_AI_LowMaxHp = BattleCompareUtil.Unit_AI_LowMaxHp;

		/// <summary>
		/// Maps each AI to its scorer. Far and FarLowHp pass isNear as false, and NearSkillPos and
		/// SmallSkillCd measure from checkPos rather than from the caster. HighDamage runs two
		/// sorts in a row. Unhandled AIs leave the order unchanged.
		/// </summary>
		private void DoSort(BaseBattleField battleField, LongArray units, UnitAI unitAi, SubUnit fromUnit, Fix3 fromPos, Fix3 checkPos)
		{
			bool isNear = true;
			switch (unitAi)
			{
				case UnitAI.Near:
					BattleSortHelper.SortQ(units, battleField, s_NearSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.Far:
					isNear = false;
					BattleSortHelper.SortQ(units, battleField, s_NearSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.Flying:
					BattleSortHelper.SortQ(units, battleField, s_UnitAIFlyScoreSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.LowHp:
					BattleSortHelper.SortQ(units, battleField, s_UnitAILowHpScoreSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.Boss:
					BattleSortHelper.SortQ(units, battleField, s_UnitBossScoreSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.HighHp:
					BattleSortHelper.SortQ(units, battleField, s_UnitAIHighHpScoreSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.HighAtk:
					BattleSortHelper.SortQ(units, battleField, s_UnitAIHighAtkScoreSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.HighDamage:
					BattleSortHelper.SortQ(units, battleField, s_UnitAIHighDamageAttackScoreSort, fromUnit, fromPos, isNear, true);
					BattleSortHelper.SortQ(units, battleField, s_UnitAIHighDamageScoreSort, fromUnit, fromPos, isNear, true);
					break;
				case UnitAI.HighMaxHp:
					BattleSortHelper.SortQ(units, battleField, s_UnitAIHighMaxHpScoreSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.HighPhysicsAtk:
					BattleSortHelper.SortQ(units, battleField, s_UnitAIHighPhysicsAtkScoreSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.HighMagicAtk:
					BattleSortHelper.SortQ(units, battleField, s_UnitAIHighMagicAtkScoreSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.LowHpPercent:
					BattleSortHelper.SortQ(units, battleField, s_Unit_AI_LowHpPercent, fromUnit, fromPos, isNear);
					break;
				case UnitAI.LowMaxHp:
					BattleSortHelper.SortQ(units, battleField, s_Unit_AI_LowMaxHp, fromUnit, fromPos, isNear);
					break;
				case UnitAI.Castle:
					BattleSortHelper.SortQ(units, battleField, s_Unit_AI_Castle, fromUnit, fromPos, isNear);
					break;
				case UnitAI.LeaderLowHp:
					BattleSortHelper.SortQ(units, battleField, s_Unit_AI_LeaderLowHp, fromUnit, fromPos, isNear);
					break;
				case UnitAI.LastSelf:
					// Removing and then adding moves the caster to the end, or appends it if it
					// was not in the list.
					units.Remove(fromUnit.Id);
					units.Add(fromUnit.Id);
					break;
				case UnitAI.DieTime:
					BattleSortHelper.SortQ(units, battleField, s_Unit_AI_DieTime, fromUnit, fromPos, isNear);
					break;
				case UnitAI.FloorAI:
					var floorAI = fromUnit?.RefData.FloorAI;
					if (floorAI != null && floorAI.Length > 0)
					{
						// FloorAI starting with 1 puts low floors first; any other first entry
						// puts high floors first.
						if (floorAI[0] == 1)
						{
							BattleSortHelper.SortQ(units, battleField, s_Unit_AI_LowFloor, fromUnit, fromPos, isNear);
						}
						else
						{
							BattleSortHelper.SortQ(units, battleField, s_Unit_AI_HighFloor, fromUnit, fromPos, isNear);
						}
					}
					break;
				case UnitAI.NearCompleteCoolDown:
					BattleSortHelper.SortQ(units, battleField, s_UnitNearCompleteCooldownSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.FarCompleteCoolDown:
					BattleSortHelper.SortQ(units, battleField, s_UnitFarCompleteCooldownSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.FarLowHp:
					isNear = false;
					BattleSortHelper.SortQ(units, battleField, s_NearLowHpSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.LowRes:
					BattleSortHelper.SortQ(units, battleField, s_UnitLowResSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.Mage:
					BattleSortHelper.SortQ(units, battleField, s_UnitAIMageSort, fromUnit, fromPos, isNear);
					break;
				case UnitAI.NearSkillPos:
					BattleSortHelper.SortQ(units, battleField, s_NearSort, fromUnit, checkPos, isNear);
					break;
				case UnitAI.SmallSkillCd: //CD满了的优先
					BattleSortHelper.SortQ(units, battleField, s_SmallSkillCDSort, fromUnit, checkPos, isNear);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Second ordering after the AI sort. SelfFirst moves the caster to index 0, and BindFirst
		/// uses the BindId stored on the caster. An unhandled sort leaves the order unchanged.
		/// </summary>
		private void AfterSort(BaseBattleField battleField, LongArray units, SkillSort skillSort, Fix3 fromPos, SubUnit fromUnit)
		{
			switch (skillSort)
			{
				case SkillSort.HeroFirst: //优先英雄：英雄不存在则优先铠甲
					BattleSortHelper.SortQ(units, battleField, Sort_HeroFirst, fromUnit, fromPos, false, true);
					break;
				case SkillSort.GuardFirst: //优先士兵突出自己原有士兵
					BattleSortHelper.SortQ(units, battleField, Sort_GuardFirst, fromUnit, fromPos, false, true);
					break;
				case SkillSort.SelfFirst: //优先自己:仅仅智能腿使用
					Sort_SelfFirst(battleField, units, fromUnit);
					break;
				case SkillSort.BindFirst: //优先绑定对象
					long bindId = fromUnit?.BattleData.QueryLong("BindId") ?? 0;
					if (bindId > 0)
					{
						BattleSortHelper.SortQ(units, battleField, Sort_BindFirst, bindId, true);
					}
					break;
				case SkillSort.ChargerFirst: //优先主帅
					BattleSortHelper.SortQ(units, battleField, Sort_ChargerFirst, fromUnit, fromPos, false, true);
					break;
				case SkillSort.SupportFirst: //优先辅助（优先辅助不再优先士兵）
					BattleSortHelper.SortQ(units, battleField, Sort_SupportFirst, fromUnit, fromPos, false, true);
					break;
			}
		}

		/// <summary>
		/// Bit 1 is set for units that are not heroes and bit 0 for units that are not armor, so
		/// the hero flag carries more weight in the score. A missing unit scores 0.
		/// </summary>
		public ulong Sort_HeroFirst(BaseBattleField battleField, long id, SubUnit fromUnit, Fix3 fromPos, bool isNear)
		{
			SubUnit target = battleField.GetUnit(id);
			if (target == null) return 0;
			ulong value = 0;
			UnitConfig refData = target.RefData;
			SortHelper.SetSortValueBits(ref value, 0, refData.UnitType != UnitType.Armor);//正向排序置0
			SortHelper.SetSortValueBits(ref value, 1, !refData.IsHero);//正向排序置0
			return value;
		}

		/// <summary>
		/// Bit 1 is set for units that are not guards and bit 0 for units that are not armor.
		/// </summary>
		public ulong Sort_GuardFirst(BaseBattleField battleField, long id, SubUnit fromUnit, Fix3 fromPos, bool isNear)
		{
			SubUnit target = battleField.GetUnit(id);
			if (target == null) return 0;
			ulong value = 0;
			SortHelper.SetSortValueBits(ref value, 0, target.RefData.UnitType != UnitType.Armor);//依据类型
			SortHelper.SetSortValueBits(ref value, 1, !target.IsGuard); //依据原体优先
			return value;
		}

		/// <summary>
		/// Bit 0 is set for every unit that is not a charger.
		/// </summary>
		public ulong Sort_ChargerFirst(BaseBattleField battleField, long id, SubUnit fromUnit, Fix3 fromPos, bool isNear)
		{
			SubUnit target = battleField.GetUnit(id);
			if (target == null) return 0;
			ulong value = 0;
			SortHelper.SetSortValueBits(ref value, 0, target.RefData.UnitType != UnitType.Charger);//依据类型
			return value;
		}

		/// <summary>
		/// Bit 0 is set for every unit whose job is not Guardian.
		/// </summary>
		public ulong Sort_SupportFirst(BaseBattleField battleField, long id, SubUnit fromUnit, Fix3 fromPos, bool isNear)
		{
			SubUnit target = battleField.GetUnit(id);
			if (target == null) return 0;
			ulong value = 0;
			SortHelper.SetSortValueBits(ref value, 0, target.RefData.UnitJob != UnitJob.Guardian);//依据类型
			return value;
		}

		/// <summary>
		/// Moves the caster to the front by shifting the entries before it back one place, and does
		/// nothing if the caster is absent or already first. Example: [a, b, self, c] becomes
		/// [self, a, b, c].
		/// </summary>
		private void Sort_SelfFirst(BaseBattleField battleField, LongArray units, SubUnit fromUnit)
		{
			if (fromUnit == null || units == null) return;
			int selfIndex = units.IndexOf(fromUnit.Id);
			if (selfIndex <= 0) return;
			for (int i = selfIndex; i > 0; i--)
				units[i] = units[i - 1];
			units[0] = fromUnit.Id;
		}

		/// <summary>
		/// Only the bound unit has bit 0 clear.
		/// </summary>
		private ulong Sort_BindFirst(BaseBattleField battleField, long id, long refId)
		{
			ulong value = 0;
			SortHelper.SetSortValueBits(ref value, 0, id != refId);
			return value;
		}

		/// <summary>
		/// Bits 0–29 hold the squared distance to pos times 10000, with isNear passed to
		/// SetSortValueBits. Bit 30 is set for existing units and clear for missing ones.
		/// </summary>
		public ulong NearSort(BaseBattleField battleField, Fix3 pos, long id, bool isNear = true)
		{
			ulong score = 0;
			SubUnit unit = battleField.GetUnit(id);
			if (unit == null)
			{
				SortHelper.SetSortValueBits(ref score, 30, false);
				return score;
			}
			Fix64 postCoe = 10000;
			SortHelper.SetSortValueBits(ref score, 0, 30, ((unit.GetComparePos() - pos).magnitude2 * postCoe).int_value, isNear);
			SortHelper.SetSortValueBits(ref score, 30, true);
			return score;
		}

		/// <summary>
		/// Units whose UnitId differs from target get bit 1 set, so units of the appointed kind
		/// score 0.
		/// </summary>
		public ulong AppointSort(BaseBattleField battleField, long id, long target)
		{
			ulong all = 0;
			SubUnit unit = battleField.GetUnit(id);
			if (unit.UnitId != target)
			{
				SortHelper.SetSortValueBits(ref all, 1, true);
			}
			return all;
		}

		//目标满足的条件（目标满足的条件优先级高于技能的条件）
		public bool IsSatisfyRequire(SkillData skillData, SubUnit target)
		{
			// Tests the config's requirement, with OtherValue as the requirement value.
			return this.IsSatisfyRequire(target, skillData.Unit, skillData.Config.SkillRequire, skillData.Config.OtherValue);
		}

		//攻击手选择指定技能模式：动态ID
		public bool IsCanAppoint(UnitData unitData, ref int targetSkillId)
		{
			// Finds the first friendly PresetTaget skill the unit has unlocked. It checks
			// MainSkill at skill slot 1, then the ids after the unit's first skill id at slots 2
			// and up, to the maximum skill count for its quality. On a match it writes the id to
			// targetSkillId and returns true; the walk stops at the first missing id.
			UnitSkillConfig temp = UnitSkillConfigCategory.Instance.GetSkill(unitData.MainSkill);
			int skillLv = 0;
			if (temp != null)
			{
				skillLv = UnitLvConfigCategory.Instance.GetSkillLv(1, unitData.Level, unitData.RefData.Quality, unitData.UnitId, unitData.Awaken, unitData.Quality, unitData.SpiritRealmLinkQuality);
				if (temp.SkillType == SkillType.PresetTaget && !temp.IsEnemy && skillLv > 0)
				{
					targetSkillId = temp.Id;
					return true;
				}
			}
			int skillId = GetUnitSkillId(unitData.UnitId);
			int skillCount = UnitLvConfigCategory.Instance.GetMaxSkillNum(unitData.RefData.Quality, unitData.RefData.GetUnitForce());
			for (int i = 1; i < skillCount; i++)
			{
				// ++skillId walks 390202, 390203 and so on for unit 3902.
				temp = UnitSkillConfigCategory.Instance.GetSkill(++skillId);
				if (temp == null) break;
				skillLv = UnitLvConfigCategory.Instance.GetSkillLv(i + 1, unitData.Level, unitData.RefData.Quality, unitData.UnitId, unitData.Awaken, unitData.Quality, unitData.SpiritRealmLinkQuality);
				if (temp.SkillType == SkillType.PresetTaget && !temp.IsEnemy && skillLv > 0)
				{
					targetSkillId = temp.Id;
					return true;
				}
			}
			return false;
		}

		//攻击手选指定技能模式
		public bool IsCanAppoint(UnitEns unitEns, ref int targetSkillId)
		{
			// In the UnitEns version, slot 1 is the unit's first skill id rather than a MainSkill
			// field.
			int skillId = GetUnitSkillId(unitEns.UnitId);
			UnitSkillConfig temp = UnitSkillConfigCategory.Instance.GetSkill(skillId);
			int skillLv = 0;
			if (temp != null)
			{
				skillLv = UnitLvConfigCategory.Instance.GetSkillLv(1, unitEns.Level, unitEns.ConfigQuality, unitEns.UnitId, unitEns.Awaken, unitEns.Quality, unitEns.GetSpiritRealmLinkQuality());
				if (temp.SkillType == SkillType.PresetTaget && !temp.IsEnemy && skillLv > 0)
				{
					targetSkillId = temp.Id;
					return true;
				}
			}
			int skillCount = UnitLvConfigCategory.Instance.GetMaxSkillNum(unitEns.ConfigQuality, unitEns.Config().GetUnitForce());
			for (int i = 1; i < skillCount; i++)
			{

				temp = UnitSkillConfigCategory.Instance.GetSkill(++skillId);
				if (temp == null) break;
				skillLv = UnitLvConfigCategory.Instance.GetSkillLv(i + 1, unitEns.Level, unitEns.ConfigQuality, unitEns.UnitId, unitEns.Awaken, unitEns.Quality, unitEns.GetSpiritRealmLinkQuality());
				if (temp.SkillType == SkillType.PresetTaget && !temp.IsEnemy && skillLv > 0)
				{
					targetSkillId = temp.Id;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// SkillSite None accepts any target and a null target fails; every other site goes to the
		/// three-argument overload.
		/// </summary>
		public bool IsSatisfySite(SubUnit releaseUnit, SkillSite skillSite, SubUnit target)
		{
			if (skillSite == SkillSite.None)
				return true;
			if (target == null)
				return false;
			if (!SingleComponent<SkillHelper>.Instance.IsSatisfySite(skillSite, target, releaseUnit))
			{
				return false;
			}
			return true;
		}

		public bool IsSatisfySite(SkillSite skillSite, SubUnit target, SubUnit releaseUnit)
		{
			// Land and Air accept units on that site, walls and castle targets, but never
			// invincible units. The four job sites compare UnitJob with skillSite minus Summoner
			// plus 1, so Summoner checks job 1.
			switch (skillSite)
			{
				case SkillSite.Land:
					return !target.UnitData.IsInvincible && (target.UnitData.Site == 1 || target.UnitData.IsWall || target.IsCastleTarget); //是围墙
				case SkillSite.Air:
					return !target.UnitData.IsInvincible && (target.UnitData.Site == 2 || target.UnitData.IsWall || target.IsCastleTarget); //是围墙
				case SkillSite.All:
					return !target.UnitData.IsInvincible;
				case SkillSite.Castle:
					return target.UnitData.IsCastle;
				case SkillSite.Guard:
					return target.UnitData.IsGuard;
				case SkillSite.Leader:
					return target.UnitData.IsCharger;
				case SkillSite.Hero:
					return target.UnitData.IsHero;
				case SkillSite.Target:
					return true;
				case SkillSite.Summoner:
				case SkillSite.Mage:
				case SkillSite.Archer:
				case SkillSite.Guardian:
					return (target.UnitData.UnitJob == (UnitJob)(skillSite - SkillSite.Summoner + 1));
				case SkillSite.Summon:
					return target.IsSummon;
				case SkillSite.LandTarget:
					return target.UnitData.Site == 1 && target.UnitData.IsCanMoveUnit;
				case SkillSite.FloorNone:
					return releaseUnit?.UnitData != null && target.UnitData.Floor == releaseUnit.UnitData.Floor;
				case SkillSite.FloorOne:
					return target.IsGuard && target.UnitData.Floor == 1;
				case SkillSite.FloorTwo:
					return target.IsGuard && target.UnitData.Floor == 2;
				case SkillSite.FloorThree:
					return target.IsGuard && target.UnitData.Floor == 3;
				case SkillSite.ColumnOne:
					return target.IsGuard && target.UnitData.Column == 1;
				case SkillSite.ColumnTwo:
					return target.IsGuard && target.UnitData.Column == 2;
				case SkillSite.ColumnThree:
					return target.IsGuard && target.UnitData.Column == 3;
				case SkillSite.RealFloor1: //用负载RealFloor
					return target.BattleUnitData.RealFloor == 1;   //楼层1
				case SkillSite.RealFloor2:
					return target.BattleUnitData.RealFloor == 2 || target.UnitData.IsWall;
				case SkillSite.RealFloor3:
					return target.BattleUnitData.RealFloor == 3 || target.UnitData.IsWall; //有墙更高
				case SkillSite.BottomPart:
					return target.IsArmor; //底层部分；驾驶员是护甲代入（品质决定）
				case SkillSite.Physics:
					return target.RefData.AtkType == AtkType.Physical; //物攻物种
				case SkillSite.Magic:
					return target.RefData.AtkType == AtkType.Magic; //魔攻物种
				case SkillSite.PhysicsHero:
					return (target.IsHero && target.RefData.AtkType == AtkType.Physical);
				case SkillSite.MagicHero:   //优先英雄魔攻
					return (target.IsHero && target.RefData.AtkType == AtkType.Magic);
				case SkillSite.PhysicsGuard:
					return (target.IsGuard && target.RefData.AtkType == AtkType.Physical); //优先士兵
				case SkillSite.MagicGuard:
					return (target.IsGuard && target.RefData.AtkType == AtkType.Magic);
				case SkillSite.Self:  //自己
					return releaseUnit == target;
				case SkillSite.Master:
					return releaseUnit != null && (releaseUnit.MasterID == target.Id);
				case SkillSite.SelfSummons: //自己召唤物
					return releaseUnit != null && releaseUnit.Id == target.MasterID;
				case SkillSite.SelfAndSummon: //自己和召唤物
					return (releaseUnit == target || (releaseUnit != null && releaseUnit.Id == target.MasterID));
				case SkillSite.BindUnit: //指定给与BUFF目标
					long bindId = releaseUnit?.BattleData.QueryLong("BindId") ?? 0;
					return bindId > 0 && bindId == target.Id;
				case SkillSite.SelfAndBindUnit: //指定给与BUFF目标
					long bindIdEx = releaseUnit?.BattleData.QueryLong("BindId") ?? 0;
					return (releaseUnit == target || (bindIdEx > 0 && bindIdEx == target.Id));
				// The bound id is read under "SkillBindId" plus TempSkillBindId. A TempSkillBindId
				// of zero or less fails, and the do/while(false) lets break jump to the return.
				case SkillSite.SkillBindUnit: //技能指定给与BUFF2-ID 效果2011恐惧第二部分让上部分为目标添加BUFF
					bool exist = false;
					do
					{
						int tempId = releaseUnit?.BattleData.QueryInt("TempSkillBindId") ?? 0;
						if (tempId <= 0) break;
						long id = releaseUnit?.BattleData.QueryLong("SkillBindId" + tempId) ?? 0;
						exist = id > 0 && id == target.Id;
					} while (false);
					return exist;
				case SkillSite.None:
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// Knocks a living target back from hitPos by rangeHitBack; a distance of zero or less does
		/// nothing.
		/// </summary>
		public void DoHitBack(Fix64 rangeHitBack, Fix3 hitPos, SubUnit target, long fromId = 0L)
		{
			if (rangeHitBack <= 0)
				return;
			if (target != null && !target.IsDie)
			{
				target.MoveComponent?.PlayHitBack(rangeHitBack, hitPos, fromId);
			}
		}

		public bool CheckUnitDisable(SkillData skillData, SubUnit unit, bool inArea = true)
		{
			return this.CheckUnitDisable(skillData.Config, unit, skillData.Unit, inArea);
		}

		public bool CheckUnitDisable(UnitSkillConfig skillConfig, SubUnit unit, SubUnit fromUnit, bool inArea)
		{
			// Shoot and Link skills, and any scope up to Single, count as single target for the
			// stealth rule.
			bool isSingle = skillConfig.SkillType == SkillType.Shoot || skillConfig.SkillType == SkillType.Link || ! (skillConfig.SkillScope > SkillScope.Single);
			return this.CheckUnitDisable(skillConfig.SkillSite, skillConfig.IsEnemy, isSingle, unit, fromUnit, inArea);
		}

		/// <summary>
		/// Returns true when unit cannot be picked. A missing unit or caster is excluded, the
		/// caster itself never is, and friendly skills ignore selection blockers. For enemy skills
		/// CantSelectedCount loses one for a burrowed unit when IsGroundAgainst accepts the caster,
		/// and one for a hidden unit against skills that are not single, but only when the unit is
		/// in the area and enabled. Example: a hidden unit with count 1 inside an area skill's area
		/// reaches 0 and can be picked.
		/// </summary>
		public bool CheckUnitDisable(SkillSite skillSite, bool isEnemy, bool isSingle, SubUnit unit, SubUnit fromUnit, bool inArea)
		{
			if (unit == null || fromUnit == null)
			{
				return true;
			}
			if (unit == fromUnit) return false;
			if (isEnemy)
			{
				int cantSelectedCount = unit.CantSelectedCount;
				if (inArea && unit.Enable)
				{
					//地潜处理
					var ground = unit.Logic.GetComponent<UnitGroundComponent>();
					if (ground != null && ground.InGround && CommonHelper.Instance.IsGroundAgainst(fromUnit.UnitId))
						cantSelectedCount--;
					//隐匿处理
					var stealth = unit.Logic.GetComponent<UnitStealthComponent>();
					if (stealth != null && stealth.InStealth && !isSingle)
						cantSelectedCount--;
				}
				if (cantSelectedCount > 0) return true;
			}
			return false;
		}

		public void BeforeUnitAttacked(SkillData skillData, SubUnit unit)
		{
			this.BeforeUnitAttacked(skillData.Unit, unit);
		}

		/// <summary>
		/// Pulls the target out of ground when the attacker's config passes IsGroundAgainst and the
		/// target is not a boss, and always ends stealth. Callers check CantSelected afterwards
		/// because other blockers may remain.
		/// </summary>
		public void BeforeUnitAttacked(SubUnit fromUnit, SubUnit unit)
		{
			//地潜处理
			var ground = unit.Logic.GetComponent<UnitGroundComponent>();
			if (ground != null && ground.InGround && ! unit.IsBoss && CommonHelper.Instance.IsGroundAgainst(fromUnit.RefData.Id))
				ground.ExitGround();
			//隐匿处理
			var stealth = unit.Logic.GetComponent<UnitStealthComponent>();
			if (stealth != null && stealth.InStealth)
				stealth.ExitStealth();
		}

		//计算目标范围
		private bool CheckInArea(SkillScope scope, Fix64 area, Fix3 skillPos, SubUnit target, int forward)
		{
			// Shape test where area is the size, and an area of zero or less accepts any position
			// for most shapes. Full shapes use half the area as radius or half-width, and Half
			// shapes use the whole area. Forward shapes also require the target to be on the
			// facing side of skillPos, and ForwardRect centres its box one area ahead. Example:
			// Area scope with area 4 tests a radius of 2.
			bool isInArea = true;
			var targetPos = target.Position;
			switch (scope)
			{
				case SkillScope.None:
				case SkillScope.Single:
				case SkillScope.All:
					isInArea = true;
					break;
				case SkillScope.Area: //圆形
					isInArea = area <= 0 || target.CheckInArea(skillPos, area / 2f);
					break;
				case SkillScope.HalfArea://半圆形
					isInArea = area <= 0 || target.CheckInArea(skillPos, area);
					break;
				case SkillScope.Row://整行
					isInArea = area <= 0 || target.CheckTriggerY(skillPos, area / 2f);
					break;
				case SkillScope.HalfRow://半行
					isInArea = area <= 0 || target.CheckTriggerY(skillPos, area);
					break;
				case SkillScope.Col://整行
					isInArea = area <= 0 || target.CheckTriggerX(skillPos, area / 2f);
					break;
				case SkillScope.HalfCol://半行
					isInArea = area <= 0 || target.CheckTriggerX(skillPos, area);
					break;
				case SkillScope.BottomCol://底行圆形
					isInArea = targetPos.y <= skillPos.y && (area <= 0 || target.CheckTriggerX(skillPos, area / 2f));
					break;
				case SkillScope.LandCol://地面部分圆形
					isInArea = targetPos.y - GlobalConstant.RandomBirthOffsetY <= GlobalConstant.MiddleStart && (area <= 0 || target.CheckTriggerX(skillPos, area / 2f));
					break;
				case SkillScope.ForwardArea://前方范围
					bool left = forward < 0 ? targetPos.x <= skillPos.x : targetPos.x >= skillPos.x;
					isInArea = left && (area <= 0 || target.CheckInArea(skillPos, area));
					break;
				case SkillScope.ForwardCol://前方整行
				case SkillScope.ForwardLandCol://前方地面
					bool temp = forward < 0 ? targetPos.x <= skillPos.x : targetPos.x >= skillPos.x;
					isInArea = temp && (area <= 0 || target.CheckTriggerX(skillPos, area));
					break;
				case SkillScope.ForwardSector://前方扇形
					if (area <= 0)
					{
						isInArea = forward < 0 ? targetPos.x <= skillPos.x : targetPos.x >= skillPos.x;
					}
					else
					{
						isInArea = target.CheckInForwardSector(skillPos, area, forward); //目前最大90度
					}
					break;
				case SkillScope.ForwardRect://前方矩形
					bool left2 = forward < 0 ? targetPos.x <= skillPos.x : targetPos.x >= skillPos.x;
					skillPos.x += area * forward; //以最大范围为计算标准
					isInArea = left2 && (area <= 0 || target.CheckInRect(skillPos, area, Fix64.inverse_1_4));
					break;
				case SkillScope.HalfRowRect://半行矩形
					isInArea = area <= 0 || target.CheckInRect(skillPos, area, Fix64.inverse_1_2);
					break;
				case SkillScope.HalfColRect://半行矩形
					isInArea = area <= 0 || target.CheckInRect(skillPos, Fix64.inverse_1_2, area);
					break;
				case SkillScope.ObliqueLine2X:
					//极限2X斜线
					isInArea = forward < 0 ? target.CheckObliqueLine2XRight(skillPos, area) : target.CheckObliqueLine2XLeft(skillPos, area);
					break;
				case SkillScope.AreaPoint: //fix64：圆形
					isInArea = area <= 0 || target.CheckInAreaPoint(skillPos, area / 2f);
					break;
				case SkillScope.OvalPoint: //fix64：椭圆形ie
					isInArea = area <= 0 || target.CheckInOvalPoint(skillPos, area / 2f);
					break;
			}
			return isInArea;
		}

		public bool CheckInUnitArea(SkillScope scope, Fix64 area, Fix3 skillPos, SubUnit unit, int forward, bool checkCastle = true)
		{
			// LandCol shapes first reject units above the ground band, which is MiddleStart plus
			// the battle height after allowing for RandomBirthOffsetY. With checkCastle, castles
			// and castle targets are tested against the castle's extent instead of their own
			// position.
			if (scope == SkillScope.LandCol || scope == SkillScope.ForwardLandCol)
			{ //苏茜专用做OverlapBox(10)范围限制
				if (unit.Position.y - GlobalConstant.RandomBirthOffsetY > GlobalConstant.MiddleStart + SingleComponent<MapComponent>.Instance.GetBattleHeight((int)unit.BattleType))
				{
					return false;
				}
			}
			if (checkCastle)
			{
				if (unit.IsCastleTarget || unit.IsCastle)
				{
					return this.CheckInCastleArea(scope, area, skillPos, unit.Castle, forward);
				}
			}
			return this.CheckInArea(scope, area, skillPos, unit, forward);
		}
		//读奇异地图块，或者读单位算数
		private bool CheckInCastleArea(SkillScope scope, Fix64 area, Fix3 skillPos, SubUnit castle, int forward)
		{
			// Castle extent test. Row-like and whole-field scopes always hit. Other scopes need
			// skillPos.x within the castle span, widened by area on each side (halved below
			// ForwardSector) and by TempWidth on the field side. BottomCol also needs the castle
			// below skillPos, and forward shapes need it on the facing side. GetBattleLimit runs
			// just before TempWidth is read.
			if (castle == null) return false;
			bool isInArea = true;
			switch (scope)
			{
				case SkillScope.None://排除掉的技能范围
				case SkillScope.Single:
				case SkillScope.Row:
				case SkillScope.All:
				case SkillScope.HalfRow:
					isInArea = true;
					break;
				default:
					Fix3 pos = castle.Position;
					castle.BattleField.GetBattleLimit(forward < 0, true, skillPos.y, Fix64.zero, true); //获取战场边界
					Fix64 width = castle.BattleField.BattleInfo.TempWidth;  //中心偏差
					if (scope == SkillScope.BottomCol)
					{
						isInArea = pos.y <= skillPos.y;
					}
					if (isInArea && (scope >= SkillScope.ForwardArea && scope <= SkillScope.ForwardLandCol))
					{ //前方方向约束也支持
						bool left = forward < 0 ? pos.x <= skillPos.x : pos.x >= skillPos.x;
						isInArea = left;
					}
					if (isInArea && area > 0)
					{
						if (scope < SkillScope.ForwardSector)
							area /= 2f;
						if (scope == SkillScope.HalfColRect) area = Fix64.inverse_1_2;
						Fix64 minX;
						Fix64 maxX;
						if (castle.IsRight)
						{
							minX = pos.x - area + width;
							maxX = pos.x + MapComponent.CastleSize + area;
						}
						else
						{
							minX = pos.x - MapComponent.CastleSize - area;
							maxX = pos.x + area + width;
						}
						isInArea = (skillPos.x <= maxX && skillPos.x >= minX);
					}
					break;
			}
			return isInArea;
		}


		//等待flag
		public async ETTask WaitFlag(BaseBattleField battleField, long releaseID, string key)
		{
			// Release-id version of WaitFlag: polls key in the release data once per frame until
			// it is true or the release is unavailable.
			if (battleField.UnAvailableSkill(releaseID)) return;
			DData releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			BattleFrameTimerComponent timer = skillData.BattleField.FrameTimer;
			while (true)
			{
				if (battleField.UnAvailableSkill(releaseID) || releaseData.QueryBoolean(key, false))
				{
					break;
				}
				await timer.WaitAsync(1);
			}
		}

		//等待flag
		public async ETTask WaitTask(BaseBattleField battleField, long releaseID, Func<bool> func)
		{
			// Same polling loop with a caller-supplied predicate; a null predicate returns at
			// once.
			if (func == null) return;
			if (battleField.UnAvailableSkill(releaseID)) return;
			DData releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			BattleFrameTimerComponent timer = skillData.BattleField.FrameTimer;
			while (true)
			{
				if (battleField.UnAvailableSkill(releaseID) || func())
				{
					break;
				}
				await timer.WaitAsync(1);
			}
		}
	}
}
