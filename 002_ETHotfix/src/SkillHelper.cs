/*
 * Collects the skill logic of the battle simulation in one single-instance component, and the
 * logic here works through behaviour-tree runtime data, configs and unit data. A skill config is
 * first widened by the upgrades that target it, and its numbers per level are read from it.
 * Candidate target lists are then filtered, ordered and trimmed, and damage multipliers are built
 * from config, buffs and per-cast cached values before kills are recorded. Buffs are built from
 * buff nodes, summons are created and then activated after their entrance animation, and charge
 * moves step once per frame while writing positions that the hit tests read. Awake has to run
 * before InvokeSummonAnim, because it creates the cache that method locks on.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
	[HideInHierarchy]
	public partial class SkillHelper : SingleComponent<SkillHelper>
	{
		/// <summary>
		/// Type searched by InvokeSummonAnim for a method whose name equals the animation key; it
		/// is set in InitMethod.
		/// </summary>
		private Type m_Type;
		/// <summary>
		/// Maps an animation key to its bound ExecuteSummonAnim delegate. A null value records a
		/// key that was looked up and had no matching method, so reflection runs at most once per
		/// key.
		/// </summary>
		private Dictionary<string, Delegate> m_MethodDict;

		/// <summary>
		/// Lifecycle entry that creates the reflection cache. InvokeSummonAnim locks on that cache,
		/// so it depends on Awake having run.
		/// </summary>
		public void Awake()
		{
			this.InitMethod();
		}

		/// <summary>
		/// Derives a unit's first skill id from its unit id: unit 3902 gives 390201. IsCanAppoint
		/// walks the unit's later skills by adding one to this id at a time.
		/// </summary>
		public static int GetUnitSkillId(int unitId)
		{
			return unitId * 100 + 1;
		}

		/// <summary>
		/// Level 1 or below keeps the main id, and higher levels append the level as a last digit:
		/// main 12345 at level 3 gives 123453. Level 10 adds 10, so it carries into the tens digit:
		/// 123450 + 10 = 123460.
		/// </summary>
		public static int GetSkillId(int mainId, int level)
		{
			if (level <= 1) return mainId;

			return mainId * 10 + level;
		}

		/// <summary>
		/// Builds an upgraded copy of config by layering every upgrade that targets it. Upgrades
		/// come from the unit's learned skills with a positive level and then from its behaviours.
		/// Each one must have RefTriggerType.Update and name config.MainID in RefSkill or in its
		/// RefUpdateSkill array. The first match clones config into a fresh DData, and every match
		/// then either adds its fields (RefAdd) or overwrites them. Identity and display fields are
		/// put back from the base config before a new config is created. With no match the original
		/// object is returned.
		/// </summary>
		public UnitSkillConfig GetSkillConfig(UnitData unitData, UnitSkillConfig config)
		{
			if (config == null) return config;
			// Stays null until the first matching upgrade, so a skill with no upgrades allocates
			// nothing and returns the same config object.
			DData data = null;
			unitData.BattleData.Skills.Foreach((key, value) =>
			{
				// A level of zero or below marks a skill that is not learned, and such a skill
				// upgrades nothing.
				if (value <= 0) return;
				var skillConfig = UnitSkillConfigCategory.Instance.GetSkill(key);
				if (skillConfig == null) return;
				if (skillConfig.RefTriggerType != RefTriggerType.Update) return;
				// RefSkill names a single target, and the RefUpdateSkill array lets one upgrade
				// target several main skills. The loop stops at the first id that matches.
				var needCopy = skillConfig.RefSkill == config.MainID;
				if (!needCopy)
				{
					int[] updateSkill = skillConfig.Other.QueryIntArray("RefUpdateSkill", false);
					if (updateSkill != null && updateSkill.Length > 0)
					{
						for (int i = 0; i < updateSkill.Length; i++)
						{
							needCopy = updateSkill[i] == config.MainID;
							if (needCopy) break;
						}
					}
				}
				if (!needCopy) return;
				// The base config is cloned once, before the first upgrade, so each later upgrade
				// works on the data the earlier ones produced.
				if (data == null)
				{
					data = new DData();
					config.CopyDB(data);
				}
				// RefAdd merges the upgrade's fields additively; without it CopyDB overwrites
				// them. When several upgrades overwrite the same field, the last one visited wins.
				var isAdd = skillConfig.Other.QueryBoolean("RefAdd", false);
				if (isAdd)
				{
					skillConfig.AddDB(data, null);
				}
				else
				{
					skillConfig.CopyDB(data);
				}
			});
			// Behaviours go through the same match-and-merge steps after the skills, so a
			// behaviour upgrade is applied on top of any skill upgrades.
			var behaves = unitData.BattleData.Behaves;
			if (behaves != null)
			{
				for (int i = 0; i < behaves.Count; i++)
				{
					var skillConfig = BehaviourComponent.Instance.ExportSkillConfig(behaves[i], false);
					if (skillConfig == null) continue;
					if (skillConfig.RefTriggerType != RefTriggerType.Update) continue;
					var needCopy = skillConfig.RefSkill == config.MainID;
					if (!needCopy)
					{
						int[] updateSkill = skillConfig.Other.QueryIntArray("RefUpdateSkill", false);
						if (updateSkill != null && updateSkill.Length > 0)
						{
							for (int j = 0; j < updateSkill.Length; j++)
							{
								needCopy = updateSkill[j] == config.MainID;
								if (needCopy) break;
							}
						}
					}
					if (!needCopy) continue;
					if (data == null)
					{
						data = new DData();
						config.CopyDB(data);
					}
					var isAdd = skillConfig.Other.QueryBoolean("RefAdd", false);
					if (isAdd)
					{
						skillConfig.AddDB(data, null);
					}
					else
					{
						skillConfig.CopyDB(data);
					}
				}
			}
			// Id, attribute type, advance text and arguments, icon, reference skill, trigger type
			// and behaviour id are written back from the base config. An upgrade can therefore
			// change the numbers but not the identity of the skill it upgrades.
			if (data != null)
			{
				data.SetInt("Id", config.Id);
				data.Set("AttrType", config.AttrType);
				data.SetString("AdvanceTip", config.AdvanceTip);
				data.Set("AdvanceArgs", config.AdvanceArgs);
				data.SetInt("Icon", config.Icon);
				data.SetInt("RefSkill", config.RefSkill);
				data.Set("RefTriggerType", config.RefTriggerType);
				data.SetString("BehaviorId", config.BehaviorId);
				var temp = UnitSkillConfigCategory.Instance.Create(data);
				temp.SetExtra(config.MainID);
				return temp;
			}
			return config;
		}

		/// <summary>
		/// Sums the additive damage bonus of a damage skill as a fraction, starting from the unit's
		/// SkillDamage. Active and main-passive skills also add MainSkillDamageUp, one charge from
		/// each once-per-cast damage buff, and CustomHurtSelf. Every damage skill adds
		/// CustomHurtAll. Skills that deal no damage get zero. The three-argument overload adds
		/// this result to 1.
		/// </summary>
		public Fix64 GetDamagePercent(UnitSkillConfig skillConfig, UnitData unitData)
		{
			Fix64 damagePercent = Fix64.zero;
			if (!skillConfig.IsDamageSkill) return damagePercent;//不是伤害技能直接返回
			bool effectDamage = skillConfig.SkillReleaseType == SkillReleaseType.Active || skillConfig.SkillReleaseType == SkillReleaseType.MainPassive;

			damagePercent += unitData.SkillDamage;

			if (effectDamage)
			{
				//主动和主动被动：加上技能效果
				damagePercent += unitData.GetBuffValue((int)BuffType.MainSkillDamageUp);

				var buffComponent = unitData.SubUnit?.BuffComponent;
				if (buffComponent != null)
				{
					// Each buff in the list is counted in LastIntValue on every call and adds its
					// Value as a percent. It is disposed once the count reaches its DamagePercent
					// integer, so a buff with DamagePercent 3 raises three calls. The list is
					// walked from the last index down.
					var list = buffComponent.GetBuffList(BuffType.OnceMainSkillDamageUp);
					if(list != null)
					{
						for (int i = list.Count - 1; i >= 0; i--)
						{
							var buff = buffComponent.GetBuff(list[i]);
							if(buff != null && ! buff.IsDisposed)
							{
								// Calling this method uses up a charge, so each extra call for the
								// same cast spends the buff faster.
								buff.LastIntValue++;
								damagePercent += buff.Value / Fix64.hundred;
								if (buff.LastIntValue >= buff.DamagePercent.int_value)
								{
									buff.Dispose();
								}
							}
						}
					}
				}

				//用于多段伤害
				damagePercent += unitData.GetCustomBuffValue(unitData.SubUnit, (int)BuffType.CustomHurtSelf);
			}

			damagePercent += unitData.GetCustomBuffValue(unitData.SubUnit, (int)BuffType.CustomHurtAll); //这个是附加伤害, 看SkillDamage是影响所有技能是加法影响 

			return damagePercent;
		}

		//获取伤害的减伤比例
		public Fix64 GetDamageDec(UnitSkillConfig skillConfig, UnitData unitData)
		{
			// The reduction fraction is the unit's SkillDamageDec for damage skills and zero for
			// other skills.
			Fix64 damagePercent = Fix64.zero;
			if (!skillConfig.IsDamageSkill) return damagePercent; //不是伤害技能直接返回

			damagePercent += unitData.SkillDamageDec;
			return damagePercent;
		}

		/// <summary>
		/// Scales value by 1 + bonus - reduction. Example: a bonus of 0.3 and a reduction of 0.1
		/// give 1.2, so 50 becomes 60. A multiplier below zero is replaced by Fix64.DECIMAL_DOT_1,
		/// so a heavy reduction shrinks the value but does not flip its sign.
		/// </summary>
		public Fix64 GetDamagePercent(UnitSkillConfig skillConfig, UnitData unitData, Fix64 value)
		{
			Fix64 mul = Fix64.one + this.GetDamagePercent(skillConfig, unitData) - this.GetDamageDec(skillConfig, unitData);
			if (mul < Fix64.zero) mul = Fix64.DECIMAL_DOT_1;

			// 影响与扣除保畅通
			if (mul >= Fix64.zero) value *= mul;
			return value;
		}

		/// <summary>
		/// Returns one configured number of a skill at a level, chosen by attr. Growing values
		/// follow base + grow * level and are capped by the matching Limit field only when that
		/// limit is positive. Example: DamagePercent 100, GrowDamamgePercent 10, level 5 and
		/// LimitDamagePercent 140 give min(150, 140) = 140. Attributes not handled here return
		/// zero.
		/// </summary>
		public Fix64 GetSkillAttrValue(UnitSkillConfig skillConfig, UnitAttribute attr, Fix64 level)
		{
			Fix64 value = Fix64.zero;
			switch (attr)
			{
				case UnitAttribute.SkillValue:
					if (skillConfig.Value > 0)
					{
						value = skillConfig.Value;
					}
					else if (skillConfig.ValueAttr > 0)
					{
						// Without a fixed Value, ValueAttr names another attribute of the same
						// skill, which is read at the same level.
						value = this.GetSkillAttrValue(skillConfig, (UnitAttribute)skillConfig.ValueAttr, level);
					}
					break;
				case UnitAttribute.SkillDamagePercent:
					value = skillConfig.DamagePercent + skillConfig.GrowDamamgePercent * level;
					if (skillConfig.LimitDamagePercent > 0)
					{
						value = Fix64.Min(value, skillConfig.LimitDamagePercent);
					}
					break;
				case UnitAttribute.SkillSummonNum:
					value = skillConfig.SummonNum + skillConfig.SummonGrowNum * level;
					if (skillConfig.SummonLimitNum > 0)
					{
						value = Fix64.Min(value, skillConfig.SummonLimitNum);
					}
					break;
				case UnitAttribute.SkillSummonTime:
					value = skillConfig.SummonTime + skillConfig.SummonGrowTime * level;
					if (skillConfig.SummonLimitTime > 0)
					{
						value = Fix64.Min(value, skillConfig.SummonLimitTime);
					}
					break;
				case UnitAttribute.SkillLastTime:
					value = skillConfig.LastTime + skillConfig.GrowLastTime * level;
					if (skillConfig.LimitLastTime > 0)
					{
						value = Fix64.Min(value, skillConfig.LimitLastTime);
					}
					break;
				case UnitAttribute.SkillArea:
					value = skillConfig.Area;
					break;
				case UnitAttribute.SkillWave:
					// A wave count of zero or below is read as one wave, which gives callers at
					// least one wave.
					if (skillConfig.SkillWave <= 0)
					{
						value = Fix64.one;
					}
					else
					{
						value = skillConfig.SkillWave;
					}
					break;
				case UnitAttribute.SkillHitBack:
					value = skillConfig.HitBackDist;
					break;
				case UnitAttribute.SkillCoolTime:
					// Cool time falls as level rises, and a positive limit is the lowest value it
					// can reach. Example: 10 - 0.5 * 6 = 7, which a limit of 8 raises to 8.
					value = skillConfig.CoolTime - skillConfig.GrowCoolTime * level;
					if (skillConfig.LimitCoolTime > 0)
					{
						value = Fix64.Max(value, skillConfig.LimitCoolTime);
					}
					break;
				case UnitAttribute.SkillCount:
					value = skillConfig.SkillCount;
					break;
				case UnitAttribute.SkillOtherValue:
					value = skillConfig.OtherValue + skillConfig.GrowOtherValue * level;
					if (skillConfig.LimitOtherValue > 0)
					{
						// The limit follows the sign of growth: values that shrink with level are
						// floored at it, and values that grow are capped by it.
						if (skillConfig.GrowOtherValue < 0)
						{
							value = Fix64.Max(value, skillConfig.LimitOtherValue);
						}
						else
						{
							value = Fix64.Min(value, skillConfig.LimitOtherValue);
						}
					}
					break;
				case UnitAttribute.SkillSummonUpper:
					if (skillConfig.SummonUpper <= 0)
					{
						value = Fix64.one;
					}
					else
					{
						value = skillConfig.SummonUpper;
					}
					break;
				case UnitAttribute.SkillCheckTime:
					value = skillConfig.CheckTime;
					break;
				case UnitAttribute.SkillCheckCount:
					// Counts the whole damage ticks in the duration: LastTime 5 and CheckTime 2
					// give Floor(2.5) = 2.
					value = Fix64.Floor(skillConfig.LastTime / skillConfig.CheckTime).int_value;
					break;
				case UnitAttribute.SkillCheckDamage:
					value = skillConfig.CheckDamge;
					break;
				case UnitAttribute.SkillStartTime:
					value = skillConfig.StartTime;
					break;
				case UnitAttribute.SkillShootCount:
					// Wave and count fall back to one when unset, so the total is waves * count *
					// ShootCount: 2 waves, 3 targets and 2 shots give 12.
					int moveCount = skillConfig.SkillWave > 0 ? skillConfig.SkillWave : 1;
					int shootCount = skillConfig.SkillCount > 0 ? skillConfig.SkillCount : 1;
					value = moveCount * shootCount * skillConfig.ShootCount;
					break;
				case UnitAttribute.SkillMaxDamage:
					value = skillConfig.DamagePercent + skillConfig.GrowDamamgePercent * level;
					if (skillConfig.LimitDamagePercent > 0)
					{
						value = Fix64.Min(value, skillConfig.LimitDamagePercent);
					}
					// Damage per tick, capped as in SkillDamagePercent, is multiplied by the tick
					// count from SkillCheckCount to give the total over the duration.
					value *= Fix64.Floor(skillConfig.LastTime / skillConfig.CheckTime).int_value;
					break;
				case UnitAttribute.SkillDeepToLowHp:
					value = skillConfig.DeepToLowHp;
					break;
				case UnitAttribute.SkillDeepToLowHpValue:
					value = skillConfig.DeepToLowHpValue;
					break;
				case UnitAttribute.SkillTriggerValue:
					value = skillConfig.TriggerValue;
					break;
				case UnitAttribute.SkillMaxCountValue:
					value = skillConfig.MaxCountAttr * skillConfig.Value;
					break;
				case UnitAttribute.SkillId:
					value = skillConfig.Id;
					break;
				case UnitAttribute.SkillInterruptCD:
					value = skillConfig.Other.QueryFix64("InterruptCD");
					break;
				case UnitAttribute.SkillSummonTargetDamage:
					// SummonTargetDamage is stored in Other as a fraction and returned as a
					// percentage.
					value = skillConfig.Other.QueryFix64("SummonTargetDamage") * Fix64.hundred;
					break;
				case UnitAttribute.SkillSummonHpPercent:
					value = skillConfig.SummonHpPercent;
					break;
				case UnitAttribute.SkillMaxCount:
					value = skillConfig.MaxCountAttr;
					break;
				default:
					break;
			}
			return value;
		}

		/// <summary>
		/// Tells whether targetUnit is on the first castle floor (or column) that still holds a
		/// selectable unit, in the caller's order or the attacker's AI order. With no colList it
		/// compares RealFloor across floors, and with colList it compares Column across columns. It
		/// returns true as soon as the scan reaches the target's own floor. It returns false once
		/// an earlier floor has a selectable unit, or when the scan ends.
		/// </summary>
		public bool IsCastleSort(SubUnit targetUnit, SubUnit fromUnit,
			List<int> floorList = null, List<int> colList = null)
		{    //checkCastle:使用SputColumnAI和SputFloorAI
			var team = targetUnit.TeamData;
			// isList is true when no column list is given, meaning floors are checked. custom is
			// set when either list supplies the scan order.
			bool isList = colList == null || colList.Count == 0;
			bool custom = !isList || (floorList != null && floorList.Count > 0);
			int curRealFloor = isList ? targetUnit.BattleUnitData.RealFloor : targetUnit.BattleUnitData.Column;
			int floorMaxCount = isList ? 3 : 3;
			// Without a custom order, floors are taken from the attacker's FloorAI and columns
			// from SputColumnAI in its Other data.
			int[] unitFloorAI = custom ? null : (isList ? fromUnit.RefData.FloorAI : fromUnit.RefData.Other.QueryIntArray("SputColumnAI", false));
			int count = 0;
			for (int i = 0; i < floorMaxCount; i++)
			{
				int tempFloor;
				if (custom)
				{
					var tempList = isList ? floorList : colList;
					// A custom list with fewer than three entries ends the scan after its last
					// entry.
					if (tempList.Count <= i) break;

					tempFloor = tempList[i];
				}
				else
				{
					// An AI array with fewer than three entries falls back to the order 1, 2, 3.
					tempFloor = unitFloorAI.Length >= floorMaxCount ? unitFloorAI[i] : i + 1;
				}
				if (tempFloor == curRealFloor) return true;

				// Each floor query returns a LongArray, and this method disposes it after
				// counting.
				LongArray units = isList ? team.GetBattleFloorUnits(tempFloor) : team.GetBattleColumnUnits(tempFloor);
				if (units != null)
				{
					for (int j = 0, jLen = units.Length; j < jLen; j++)
					{
						var unit = targetUnit.BattleField.GetUnit(units[j]);
						// Units that cannot be selected do not count, so they do not hide the
						// floors behind them.
						if (unit != null && ! unit.CantSelected) count++;
					}
					units.Dispose();
				}
				if (count > 0) return false;
			}
			return false;
		}

		/// <summary>
		/// Appends to units the units of castle teams in floor (or column) order and returns how
		/// many were added. Living units that cannot be selected are skipped, and dead units are
		/// taken only with containDead. In floor mode floor and floors limit the floors scanned,
		/// and in column mode column and columns do the same. With maxCount above zero the scan
		/// goes on until that many are collected; with zero it stops at the first floor that gives
		/// any unit.
		/// </summary>
		public int GetCastleSort(LongArray units, SubUnit fromUnit,
			List<TeamData> teamList, List<int> floorList = null, List<int> colList = null,
			int maxCount = 0, bool containDead = false,
			int floor = 0, List<int> floors = null, int column = 0, List<int> columns = null)
		{
			//校验之前楼层是否有单位了,没有并且后面存在活着的单位则返回空数组
			if (teamList == null) return 0;
			// count is shared by all teams, so maxCount limits the total and the later teams stop
			// early once it is reached.
			int count = 0;
			for (int i = 0; i < teamList.Count; i++)
			{
				var team = teamList[i];
				if (team == null || !team.IsCastle) continue;
				bool isList = colList == null || colList.Count == 0;
				bool custom = !isList || (floorList != null && floorList.Count > 0);
				int floorMaxCount = isList ? 3 : 3;
				int[] unitFloorAI = custom ? null : (isList ? fromUnit.RefData.FloorAI : fromUnit.RefData.Other.QueryIntArray("SputColumnAI", false));
				for (int k = 0; k < floorMaxCount; k++)
				{
					int tempFloor;
					if (custom)
					{
						var tempList = isList ? floorList : colList;
						if (tempList.Count <= k) break;

						tempFloor = tempList[k];
					}
					else
					{
						tempFloor = unitFloorAI.Length >= floorMaxCount ? unitFloorAI[k] : k + 1;
					}
					if (isList)
					{
						if (floor > 0 && tempFloor != floor) { continue; } //楼层不符合跳到下一个楼层
						if (floors != null && !floors.Contains(tempFloor)) { continue; } //楼层不符合跳到下一个楼层
					}
					else
					{
						if (column > 0 && tempFloor != column) { continue; }
						if (columns != null && !columns.Contains(tempFloor)) { continue; }
					}

					LongArray floorUnits = isList ? team.GetBattleFloorUnits(tempFloor) : team.GetBattleColumnUnits(tempFloor);
					if (floorUnits != null)
					{
						for (int j = 0, jLen = floorUnits.Length; j < jLen; j++)
						{
							var unit = fromUnit.BattleField.GetUnit(floorUnits[j]);
							if (unit != null)
							{
								if (unit.IsDie)
								{
									if(!containDead) continue;
								}
								else
								{
									if (unit.CantSelected) continue;
								}
								count++;
								units.Add(floorUnits[j]);
								// This break leaves only the unit loop. The Dispose below still
								// runs, and the floor loop then decides whether to stop.
								if (maxCount > 0 && count >= maxCount) break;
							}
						}
						floorUnits.Dispose();
					}
					// Example with maxCount 2: one unit on the first floor moves the scan on to
					// the second floor, and a second unit there ends it.
					if (maxCount > 0) //多个目标至少一个
					{
						if (count < maxCount) continue;
						break;
					}
					else if (count > 0) //单目标有就行
					{
						break;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Filters and extends a target list for the castle teams on the chosen side. When the
		/// castle has a bottom unit and armor is not ignored, the filter alone runs. With
		/// isCastleSort the list is filtered and then refilled in floor order by GetCastleSort.
		/// Otherwise, area skills on land or air are filtered, and the team's guards that meet the
		/// floor and column limits are appended. Single-target skills and other sites leave the
		/// list unchanged in that last case.
		/// </summary>
		public void CheckTargetsGuard(LongArray units, SubUnit fromUnit,
			SkillScope skillScope, SkillSite skillSite, bool isEnemy, bool containDead = false,
			bool ignoreArmor = false, bool isCastleSort = false,
			List<int> floorList = null, List<int> colList = null,
			int floor = 0, List<int> floors = null, int column = 0, List<int> columns = null)
		{
			BaseBattleField battleField = fromUnit.BattleField;
			List<TeamData> teamList = battleField.GetCampTeamsByUnit(isEnemy, fromUnit);
			for (int i = 0; i < teamList.Count; i++)
			{
				TeamData team = teamList[i];
				if (team == null || !team.IsCastle) continue;
				if (!ignoreArmor && team.ExistBattleBottom())
				{
					// DoCheckTargets writes 0 over the entries it rejects instead of removing
					// them, so the list keeps its length.
					this.DoCheckTargets(units, team, floor, floors, column, columns); //排除不符合的单位
				}
				else if (isCastleSort)
				{
					this.DoCheckTargets(units, team, floor, floors, column, columns); //排除不符合的单位
					this.GetCastleSort(units, fromUnit, team.TeamList, floorList, colList, 0, containDead, floor, floors, column, columns);
				}
				else
				{
					// Only skills wider than Single that aim at land or air reach the guard step.
					if (skillScope <= SkillScope.Single) continue;
					if (skillSite != SkillSite.Land && skillSite != SkillSite.Air) continue;
					this.DoCheckTargets(units, team, floor, floors, column, columns); //排除不符合的单位
					// GetBattleGuards returns a LongArray that is disposed here once the matching
					// ids are copied into units.
					var guard = team.GetBattleGuards(0, containDead);
					if (guard != null)
					{
						for (int j = 0; j < guard.Count; j++)
						{
							var unit = battleField.GetUnit(guard[j]);
							if (unit?.BattleUnitData == null) continue;
							// A zero or null filter means no limit, the same rule DoCheckTargets
							// uses.
							if (floor <= 0 || unit.BattleUnitData.RealFloor == floor)
							{
								if (floors == null || floors.Contains(unit.BattleUnitData.RealFloor))
								{
									if (column <= 0 || unit.BattleUnitData.Column == column)
									{
										if (columns == null || columns.Contains(unit.BattleUnitData.Column))
										{
											units.Add(guard[j]);
										}
									}
								}
							}
						}
						guard.Dispose();
					}
				}
			}
		}

		//排除不符合的单位
		private bool DoCheckTargets(LongArray units, TeamData team,
			int floor = 0, List<int> floors = null, int column = 0, List<int> columns = null)
		{
			// Marks rejected entries by writing 0 in place. An entry is rejected when its unit has
			// no battle data, is a guard of this same team, or falls outside a positive floor or
			// column value or a non-null floor or column list. Returns whether any entry was
			// rejected.
			bool exist = false;
			for (int i = 0; i < units.Count; i++)
			{
				SubUnit unit = team.BattleField.GetUnit(units[i]);
				if (unit?.BattleData == null
					|| (unit.IsGuard && unit.TeamData == team)
					|| (floor > 0 && unit.BattleUnitData.RealFloor != floor)
					|| (floors != null && !floors.Contains(unit.BattleUnitData.RealFloor))
					|| (column > 0 && unit.BattleUnitData.Column != column)
					|| (columns != null && !columns.Contains(unit.BattleUnitData.Column)))
				{
					units[i] = 0;
					exist = true;
				}
			}
			return exist;
		}

		/// <summary>
		/// Sorts units so that those carrying buffId come first, then reports whether the first one
		/// carries it, which is true when at least one does. When buffId is not positive or the
		/// list is empty it returns false without sorting.
		/// </summary>
		public bool CheckTargetsBuff(LongArray units, SubUnit fromUnit, int buffId)
		{
			if (buffId <= 0 || units.Length <= 0) return false;
			BattleSortHelper.SortQ(units, fromUnit.BattleField, (tempBattle, id) =>
			{
				return BattleCompareUtil.UnitContainBuffSort(tempBattle, id, buffId, fromUnit, fromUnit.Position);
			},true);
			return fromUnit.BattleField.BattleUnit.Get(units[0])?.BuffComponent?.ExistBuff(buffId) == true;
		}

		//指定目标楼层
		public void CheckTargetAssignFloor(LongArray units, SubUnit fromUnit, int floor)
		{
			// Removes ids whose unit is missing or not on the given RealFloor. The loop runs
			// backwards so RemoveAt does not shift entries that are still unchecked, and Refresh
			// runs only when something was removed.
			bool exist = false;
			for (int i = units.Length - 1; i >= 0; i--)
			{
				SubUnit unit = fromUnit.BattleField.GetUnit(units[i]);
				if (unit?.BattleUnitData == null || unit.BattleUnitData.RealFloor != floor)
				{
					units.RemoveAt(i);
					exist = true;
				}
			}
			if (exist) units.Refresh();
		}

		/// <summary>
		/// Works like CheckTargetAssignFloor but keeps the units whose RealFloor is in floors.
		/// floors is read without a null check.
		/// </summary>
		public void CheckTargetAssignFloors(LongArray units, SubUnit fromUnit, List<int> floors)
		{
			bool exist = false;
			for (int i = units.Length - 1; i >= 0; i--)
			{
				SubUnit unit = fromUnit.BattleField.GetUnit(units[i]);
				if (unit?.BattleUnitData == null || !floors.Contains(unit.BattleUnitData.RealFloor))
				{
					units.RemoveAt(i);
					exist = true;
				}
			}
			if (exist) units.Refresh();
		}

		/// <summary>
		/// Column version of CheckTargetAssignFloor, which compares BattleUnitData.Column with
		/// column.
		/// </summary>
		public void CheckTargetAssignColumn(LongArray units, SubUnit fromUnit, int column)
		{
			bool exist = false;
			for (int i = units.Length - 1; i >= 0; i--)
			{
				SubUnit unit = fromUnit.BattleField.GetUnit(units[i]);
				if (unit?.BattleUnitData == null || unit.BattleUnitData.Column != column)
				{
					units.RemoveAt(i);
					exist = true;
				}
			}
			if (exist) units.Refresh();
		}

		/// <summary>
		/// Column version of CheckTargetAssignFloors; columns is read without a null check.
		/// </summary>
		public void CheckTargetAssignColumns(LongArray units, SubUnit fromUnit, List<int> columns)
		{
			bool exist = false;
			for (int i = units.Length - 1; i >= 0; i--)
			{
				SubUnit unit = fromUnit.BattleField.GetUnit(units[i]);
				if (unit?.BattleUnitData == null || !columns.Contains(unit.BattleUnitData.Column))
				{
					units.RemoveAt(i);
					exist = true;
				}
			}
			if (exist) units.Refresh();
		}

		/// <summary>
		/// Removes the units that fail IsSatisfyRequire, scanning backwards. With ExcludeSelf the
		/// scan stops after the first removal, because only one entry can be the caster. With ai
		/// SmallSkillCd, a unit without a main skill is removed without testing the requirement.
		/// </summary>
		public void CheckTargetRequire(LongArray units, SubUnit fromUnit, SkillRequire require, Fix64 requireValue, UnitAI ai = UnitAI.None)
		{
			bool exist = false;
			for (int i = units.Length - 1; i >= 0; i--)
			{
				SubUnit unit = fromUnit.BattleField.GetUnit(units[i]);
				//校验技能需求
				bool remove = true;
				//特殊情况单独处理
				if (ai == UnitAI.SmallSkillCd && unit?.SkillComponent?.MainSkill == null) // 快满了要求当前要有主动
				{
					//未处理
				}
				else if (this.IsSatisfyRequire(unit, fromUnit, require, requireValue))
				{
					remove = false;
				}
				if (remove)
				{
					units.RemoveAt(i);
					exist = true;
					if (SkillRequire.ExcludeSelf == require) break;
				}
			}
			if (exist) units.Refresh();
		}

		/// <summary>
		/// For Mutiny, when more than one candidate is left and all of them fit within the skill
		/// count, one random candidate is dropped so that not all of them are taken. Example:
		/// skillCount 3 with 3 units leaves 2. skillCount 0 uses the list length as the count.
		/// </summary>
		public void AfterCheckTargetRequire(LongArray units, SubUnit fromUnit, int skillCount, SkillRequire require)
		{
			int count = skillCount > 0 ? skillCount : units.Length;
			if (require == SkillRequire.Mutiny && units.Length > 1 && units.Length <= count)
			{
				units.RemoveAt((fromUnit?.Random.Next(0, units.Length)).Value);
			}
		}

		/// <summary>
		/// Copies the chosen targets from array into a new list and disposes the input. A skill of
		/// Single scope or narrower keeps only the first unit that passes CheckUnitDisable. Wider
		/// scopes keep the units inside the area that pass the check, skip dead units unless
		/// isSelectDie is set, and stop after count kept units. When array or fromUnit is null it
		/// returns null and disposes nothing.
		/// </summary>
		public LongArray CheckTarget(LongArray array, SubUnit fromUnit, Fix3 position,
			SkillScope scope, Fix64 area, SkillSite skillSite, bool isEnemy,
			bool isSingle, int count, bool isSelectDie, bool checkCastle)
		{
			if (array == null) return null;
			if (fromUnit == null) return null;
			// Sized to the input length; the caller owns the returned array.
			LongArray cloneArray = LongArray.Create(array.Length, true);
			int invokeNum = 0; //实际调用的个数
			if (scope <= SkillScope.Single)
			{
				for (int i = 0; i < array.Length; i++)
				{
					var unit = fromUnit.BattleField.GetUnit(array[i]);
					if (!this.CheckUnitDisable(skillSite, isEnemy, isSingle, unit, fromUnit, true))
					{
						cloneArray.Add(array[i]);
						invokeNum++;
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < array.Length; i++)
				{
					SubUnit unit = fromUnit.BattleField.GetUnit(array[i]);
					if (unit != null)
					{
						if (unit.IsDie && ! isSelectDie) continue;
						bool inArea = this.CheckInUnitArea(scope, area, position, unit, fromUnit.Forward, checkCastle);
						// inArea is passed on so a burrowed or hidden unit loses that cover only
						// when it is inside the area.
						if (!this.CheckUnitDisable(skillSite, isEnemy, isSingle, unit, fromUnit, inArea))
						{
							if (inArea)
							{
								cloneArray.Add(array[i]);
							}
							if (inArea)
							{
								// count is a local copy. A count of zero or less still keeps one
								// unit, because the first decrement already reaches zero or below.
								count--;
								invokeNum++;
								if (count <= 0)
									break;
							}
						}
					}
				}
			}
			// The input is disposed on both paths that get this far, so callers stop using it
			// after the call.
			array.Dispose();
			return cloneArray;
		}

		/// <summary>
		/// Lists the requirements whose test in IsSatisfyRequire reads requireValue; no other
		/// requirement reads it.
		/// </summary>
		public static bool ExistRequireValue(SkillRequire require)
		{
			switch (require)
			{
				case SkillRequire.LowHpPercent:
				case SkillRequire.ContainBuff:
				case SkillRequire.NoRace:
				case SkillRequire.BelowHpPercent:
					return true;
				default:
					return false;
			}
		}

		//目标满足的条件
		public bool IsSatisfyRequire(SubUnit target, SubUnit fromUnit, SkillRequire require, Fix64 requireValue)
		{
			// Checks one requirement for target against fromUnit. A null target fails every
			// requirement, and None or an unhandled requirement passes.
			if (target == null) return false;
			bool isSatisfy = true;
			switch (require)
			{
				// The three LR cases accept a living guard, other than the caster, with the given
				// job or race, standing within 1.2 horizontally and 0.1 vertically of the caster.
				case SkillRequire.LRMage:
					isSatisfy = !target.IsDie && fromUnit != target
						&& target.UnitType == UnitType.Guard
						&& target.UnitData.RefData.UnitJob == UnitJob.Mage
						&& Fix64.Abs(target.Position.x - fromUnit.Position.x) <= 1.2f
						&& Fix64.Abs(target.Position.y - fromUnit.Position.y) <= 0.1f;
					break;
				case SkillRequire.LRStarSpirit:
					isSatisfy = !target.IsDie && fromUnit != target
						&& target.UnitType == UnitType.Guard
						&& target.UnitData.Race == UnitRace.Elf
						&& Fix64.Abs(target.Position.x - fromUnit.Position.x) <= 1.2f
						&& Fix64.Abs(target.Position.y - fromUnit.Position.y) <= 0.1f;
					break;
				case SkillRequire.LRArcher:
					isSatisfy = !target.IsDie && fromUnit != target
						&& target.UnitType == UnitType.Guard
						&& target.UnitData.RefData.UnitJob == UnitJob.Archer
						&& Fix64.Abs(target.Position.x - fromUnit.Position.x) <= 1.2f
						&& Fix64.Abs(target.Position.y - fromUnit.Position.y) <= 0.1f;
					break;
				case SkillRequire.AllFire:
					isSatisfy = !target.IsDie && target.UnitData.Attr == UnitAttr.Fire;
					break;
				case SkillRequire.ExcludeSelf:
					isSatisfy = fromUnit != target;
					break;
				// The Mutiny cases first collect the reasons a target is immune: no battle data,
				// boss, castle, same camp, already under mutiny, CantMutiny in config or
				// attributes, or the last unit of its side. Each variant then adds its own
				// exclusions, and the result is inverted, so true means the target can be turned.
				case SkillRequire.Mutiny:
				case SkillRequire.AdvanceMutiny:
				case SkillRequire.AdvanceMutinyEx:
					isSatisfy = target.BattleData == null || target.IsBoss || target.IsCastle 
						|| target.RealCamp == fromUnit.RealCamp
					   || fromUnit.BattleField.BattleUnit.GetMutinyTime(target.Id) > 0
					   || target.RefData.Other.QueryBoolean("CantMutiny", false)
					   || target.UnitData.UnitAttr.Get("CantMutiny") > Fix64.zero
					   || target.BattleField.BattleInfo.GetAllNum(target.IsEnemy) <= 1;
					   // AdvanceMutinyEx excludes component units, and the other two exclude
					   // castle targets; plain Mutiny also excludes chargers.
					   if (require == SkillRequire.AdvanceMutinyEx)
							isSatisfy = isSatisfy || target.UnitData.IsComponent;
						else
							isSatisfy = isSatisfy || target.IsCastleTarget;
						if (require == SkillRequire.Mutiny)
							isSatisfy = isSatisfy || target.RefData.UnitType == UnitType.Charger;
					   isSatisfy = !isSatisfy;
					break;
				case SkillRequire.Summon:
					isSatisfy = target.IsSummon;
					break;
				case SkillRequire.Monster:
					isSatisfy = target.RefData.UnitType == UnitType.Monster && target.RefData.MonsterType != MonsterType.Boss;
					break;
				case SkillRequire.Orchin: // 赫尔海姆
					isSatisfy = target.RefData.UnitType == UnitType.Monster && target.RefData.MonsterType == MonsterType.Orchin;
					break;
				case SkillRequire.AttractBoss:
					isSatisfy = !target.IsSummon || target.RefData.Other.QueryBoolean("AttractBoss", false);
					break;
				case SkillRequire.LowHpPercent:
					// requireValue is a percentage: 30 accepts a HpPercent of 0.3 or lower.
					// BelowHpPercent uses the strict comparison instead.
					isSatisfy = target.HpPercent <= requireValue / Fix64.hundred;
					break;
				case SkillRequire.BelowHpPercent:
					isSatisfy = IsStrictlyBelowHpPercent(target.HpPercent, requireValue);
					break;
				case SkillRequire.ExcludeBossAndCastle:
					isSatisfy = !target.IsBoss && !target.IsCastle;
					break;
				case SkillRequire.ExistActive:
					isSatisfy = target.SkillComponent != null && target.SkillComponent.ExistActive;
					break;
				case SkillRequire.ExcludeElectric:
					isSatisfy = !target.IsDie && target.UnitData.Attr != UnitAttr.Electric;
					break;
				case SkillRequire.ExcludeClose:
					isSatisfy = !target.RefData.IsClose;
					break;
				// Ranged targets qualify unless they are the enemy the caster is already fighting.
				// An enemy id of 0 means no current enemy, so every ranged target passes.
				case SkillRequire.ForceRange:
					isSatisfy = !target.RefData.IsClose;
					if (isSatisfy)
					{
						long enemyUnitId = fromUnit.BattleField.FightComponent.GetEnemyUnitId(fromUnit.Id, false);
						isSatisfy = enemyUnitId == 0 || enemyUnitId != target.Id;
					}
					break;
				case SkillRequire.InMove:
					isSatisfy = fromUnit.UnitState == UnitState.Run;
					break;
				case SkillRequire.Front:
					isSatisfy = !target.IsDie && target.IsGuard;
					if (isSatisfy)
					{
						// Front fails when any unit on the target's floor has a lower slot, so
						// only the lowest slot on that floor passes.
						var units = target.TeamData.GetFloorUnits(target.UnitData.Floor);
						for (int j = 0; j < units.Count; j++)
						{
							var support = fromUnit.BattleField.GetUnit(units[j]);
							if (support != null && support.UnitData.Slot < target.UnitData.Slot)
							{
								isSatisfy = false;
								break;
							}
						}
					}
					break;
				case SkillRequire.SelfSummon:
					isSatisfy = target.IsSummon && target.MasterID == fromUnit.Id;
					break;
				case SkillRequire.HasMainSkill:		// 需要有主动技能
					isSatisfy = target.SkillComponent != null && target.SkillComponent.ExistMain;
					break;
				case SkillRequire.Physics:
					isSatisfy = target.UnitData.AtkType == AtkType.Physical; // 物理
					break;
				case SkillRequire.Magic:
					isSatisfy = target.UnitData.AtkType == AtkType.Magic;    // 魔法
					break;
				case SkillRequire.ExcludeArmor:
					isSatisfy = target.UnitData.RefData.UnitType != UnitType.Armor; //排除铠甲
					break;
				case SkillRequire.ContainBuff:
					// The integer part of requireValue carries the buff id.
					isSatisfy = target.BuffComponent?.ExistBuff(requireValue.int_value) == true;
					break;
				case SkillRequire.ExcludeGuard:
					isSatisfy = !target.IsGuard;
					break;
				case SkillRequire.InFloor3:
					isSatisfy = target.UnitData.Floor == 3;
					break;
				case SkillRequire.ExcludeComp:
					isSatisfy = ! target.UnitData.IsTurret && ! target.UnitData.IsArmy;
					break;
				case SkillRequire.NoRace:
					// The integer part of requireValue carries the race to exclude.
					isSatisfy = target.UnitData.Race != (UnitRace)requireValue.int_value;
					break;
				case SkillRequire.CanRelive:
					// CanRelive differs from CanInRelive only in also checking the UnableRelive
					// flag of the buff component.
					isSatisfy = target.IsDie && !target.InRelive && target.UnitData != null && !target.UnitData.CantRelive && target.BuffComponent?.UnableRelive != true;
					break;
				case SkillRequire.ExcludeAdvMonster:
					// Units that are not monsters pass; monsters pass only up to ShowBoss in the
					// MonsterType order.
					isSatisfy = target.RefData.UnitType != UnitType.Monster || target.RefData.MonsterType <= MonsterType.ShowBoss;  //排除某些精英怪
					break;
				case SkillRequire.ExcludeAllComp:
					isSatisfy = ! target.UnitData.IsComponent;
					break;
				case SkillRequire.CanInRelive:
					isSatisfy = target.IsDie && !target.InRelive && target.UnitData != null && !target.UnitData.CantRelive;
					break;
				case SkillRequire.Hero:
					isSatisfy = target.IsHero;
					break;
				case SkillRequire.Guard:
					isSatisfy = target.IsGuard;
					break;
				case SkillRequire.Leader:
					isSatisfy = target.IsCharger;
					break;
				case SkillRequire.None:
				default:
				break;
			}
			return isSatisfy;
		}

		/// <summary>
		/// Config version of CheckTarget. It applies the same single or area selection from the
		/// config's scope, site and area, reads SelectDieTarget from the config's Other data, and
		/// disposes the input. Shoot and Link skills narrower than Area are treated as single
		/// target.
		/// </summary>
		public LongArray DealTargets(LongArray array, UnitSkillConfig skillConfig, SubUnit fromUnit, int count)
		{
			if (array == null) return null;
			if (skillConfig == null || fromUnit == null) return null;
			LongArray cloneArray = LongArray.Create(array.Length, true);
			Fix3 skillPos = fromUnit.Position;
			bool isShoot = true;
			int invokeNum = 0; //实际调用的个数

			SkillScope scope = skillConfig.SkillScope;
			if (skillConfig.SkillType == SkillType.Shoot || skillConfig.SkillType == SkillType.Link)
			{
				if (scope < SkillScope.Area)
					scope = SkillScope.Single;
			}

			// Shoot skills get no range knock-back, and other types use RangeHitBack.
			Fix64 hitBack = skillConfig.SkillType == SkillType.Shoot ? Fix64.zero : skillConfig.RangeHitBack; //击退距离

			bool selectDie = skillConfig.Other.QueryBoolean("SelectDieTarget", false);

			if (scope <= SkillScope.Single)
			{
				for (int i = 0; i < array.Length; i++)
				{
					var unit = fromUnit.BattleField.GetUnit(array[i]);
					if (!this.CheckUnitDisable(skillConfig, unit, fromUnit, true))
					{
						if (!isShoot) this.DoHitBack(hitBack, skillPos, unit, fromUnit.Id);
						cloneArray.Add(array[i]);
						invokeNum++;
						break;
					}
				}
			}
			else
			{
				for (int i = 0; i < array.Length; i++)
				{
					SubUnit unit = fromUnit.BattleField.GetUnit(array[i]);
					if (unit != null)
					{
						if (unit.IsDie && !selectDie) continue;
						// The area test reads the config's own SkillScope rather than the narrowed
						// scope above, and it checks castles by their extent.
						bool inArea = this.CheckInUnitArea(skillConfig.SkillScope, skillConfig.Area, skillPos, unit, fromUnit.Forward);
						if (!this.CheckUnitDisable(skillConfig, unit, fromUnit, inArea))
						{
							if (inArea)
							{
								cloneArray.Add(array[i]);
								if (!isShoot && inArea) this.DoHitBack(hitBack, skillPos, unit, fromUnit.Id);
							}
							if (inArea)
							{
								count--;
								invokeNum++;
								if (count <= 0) break;
							}
						}
					}
				}
			}
			array.Dispose();
			return cloneArray;
		}

		public void PlayEffect(BaseBattleField battleField, string name, Fix3 pos, Fix64 time, bool underUnit, DData data, SubUnit target = null, SubUnit fromUnit = null)
		{
		}

		/// <summary>
		/// Reads key from the skill's Other data and resolves it with UnitHelper.GetRealValue
		/// against the caster's unit data and the config; percent is passed through.
		/// </summary>
		public Fix64 GetOtherValue(ETRuntimeTree runtimeTree, string key, bool percent = true)
		{
			return UnitHelper.Instance.GetRealValue(runtimeTree.SubUnit.UnitData, runtimeTree.SkillConfig.Other.QueryFix64(key), runtimeTree.SkillConfig, percent);
		}

		/// <summary>
		/// Builds the per-target damage multiplier for a behaviour-tree skill, starting from 1.
		/// Additive terms come first: the low-HP bonus for skills that are not Shoot, air and
		/// castle bonuses, lord damage, summon and boss bonuses from Other, and GetEffectValue
		/// minus 1. Ladder damage, the repeat-target factor and the MutinyBoom HP factor then
		/// multiply. Example: 1 + 0.2 air + 0.1 castle = 1.3, and SameSkillDec 0.5 on a repeat hit
		/// gives 0.65. A null or dead target gets 1.
		/// </summary>
		public Fix64 GetExtDamage(ETRuntimeTree runtimeTree, SubUnit target)
		{
			if (target == null || target.IsDie) return Fix64.one;
			Fix64 extDamage = Fix64.one;
			// DeepToLowHp and DeepToLowHpValue are percentages: 30 and 50 add 0.5 once the target
			// is at or below 30% HP.
			if (runtimeTree.SkillConfig.SkillType != SkillType.Shoot
			    && runtimeTree.SkillConfig.DeepToLowHp > 0 && target.LifeComponent != null
			    && target.HpPercent <= runtimeTree.SkillConfig.DeepToLowHp/100f)
			{
				extDamage += runtimeTree.SkillConfig.DeepToLowHpValue/100f;
			}
			//敌方目标是飞行 且技能开启攻击飞行+跌伤
			if (target.UnitData.Site == 2 && runtimeTree.SkillConfig.AirDamagePercent > 0)
			{
				extDamage += runtimeTree.SkillConfig.AirDamagePercent/100f;
			}
			if (target.UnitData.IsCastle && runtimeTree.SkillConfig.CastleDamagePercent > 0)
			{
				extDamage += runtimeTree.SkillConfig.CastleDamagePercent/100f;
			}
			//主公技伤害加成
			if (target.IsLord)
			{
				extDamage += runtimeTree.SubUnit.UnitData.LordSkillDamage;
			}
			//召唤物增加额外伤害
			if (target.IsSummon)
			{
				//季霓裳 月露水被动
				Fix64 summonTargetDamage = this.GetOtherValue(runtimeTree, "SummonTargetDamage");
				extDamage += summonTargetDamage;
			} 

			if (target.IsBoss)
			{
				//T0017打BOSS的额外加成
				var otherDamge = GetOtherValue(runtimeTree, "BossTargetDamage");
				extDamage += otherDamge;
			}

			//效果类加成
			extDamage += this.GetEffectValue(runtimeTree, target) - Fix64.one;
			//排位赛 提升伤害
			if(runtimeTree.BattleField.BattleType == BattleType.Ladder && runtimeTree.SkillConfig.LadderDamage > 0)
			{
				extDamage *= runtimeTree.SkillConfig.LadderDamage;
			}

			//开启了避免攻击相同目标造成伤害削弱
			Fix64 temp = this.GetOtherValue(runtimeTree, "SameSkillDec");
			// SameSkillDec marks each target in MainData under a key built from its id. The mark
			// is written after the check, so the first hit is never reduced and later hits in the
			// same cast are multiplied by the factor.
			if (temp > 0)
			{
				var key = SimpleString.GetString("HadAtkTarget", target.Id);
				var usedTarget = runtimeTree.MainData.QueryBoolean(key, false);
				if (usedTarget)
				{
					extDamage *= temp;
				}
				runtimeTree.MainData.SetBoolean(key, true);
			}

			//追击爆炸:受到攻击目标血量范围突破
			if (runtimeTree.SkillConfig.MainID == 1300504 && target.BuffComponent.ExistBuff(BuffType.MutinyBoom))
			{
				// Only the skill with this MainID uses the MutinyBoom mark. The multiplier is the
				// target's MutinyBoomHp buff value when that value is positive.
				var buff = target.BuffComponent.GetBuff(BuffType.MutinyBoom); //获取追击标记
				if (buff != null)
				{
					Fix64 hpLimitHurt = target.UnitData.GetBuffValue((int)BuffType.MutinyBoomHp);
					if (hpLimitHurt > 0)	extDamage *= hpLimitHurt;
				}
			}


			return extDamage;
		}

		/// <summary>
		/// Effect multiplier for a behaviour-tree skill, which is 1 unless the root is flagged
		/// IsMainSkill. Each effect buff is read once per cast and cached in MainData, so later
		/// hits reuse the cached fraction. NarcissusBless counts one use each time it is cached and
		/// is disposed at MaxCount; ElectricReturn is disposed on its first read. Example: a
		/// NarcissusBless value of 20 adds 0.2.
		/// </summary>
		public Fix64 GetEffectValue(ETRuntimeTree runtimeTree, SubUnit target = null)
		{
			Fix64 effectValue = Fix64.one; //效果强化属性
			//敌我双方不满足,不进效果强化
			if (!runtimeTree.Root.DData.QueryBoolean("IsMainSkill", false))
			{
				return effectValue;
			}

			//几呐芦荟护佑
			if (!runtimeTree.MainData.ContainsKey("NarcissusBless"))
			{
				var buff = runtimeTree.SubUnit.BuffComponent.GetBuff(BuffType.NarcissusBless);
				if (buff != null)
				{
					runtimeTree.MainData.SetFix64("NarcissusBless", buff.Value / Fix64.hundred);
					buff.LastIntValue++;
					if (buff.LastIntValue >= buff.MaxCount)
					{
						buff.Dispose();
					}
				}
			}
			effectValue += runtimeTree.MainData.QueryFix64("NarcissusBless");

			//武器强化
			if (!runtimeTree.MainData.ContainsKey("ElectricReturn"))
			{
				var buff = runtimeTree.SubUnit.BuffComponent?.GetBuff(BuffType.ElectricReturn);//效果强化
				if(buff != null)
				{
					// A value that is not positive is not cached, so the next call looks for the
					// buff again. The buff is disposed in either case.
					if (buff.Value > 0)
						runtimeTree.MainData.SetFix64("ElectricReturn", buff.Value / Fix64.hundred);
					buff.Dispose();
				}
			}
			effectValue += runtimeTree.MainData.QueryFix64("ElectricReturn");
			return effectValue;
		}

		// 下个计划再来优化 参数太多了
		public void AfterDamage(ETRuntimeTree runtimeTree, SubUnit target, int resDamage, bool recordDie = false)
		{
			// Records the result of one hit. It adds resDamage to the release's CauseSkillDamage
			// total. On a killing hit it sets KillTarget, increments KillNum, optionally appends
			// the target id to the root's KillTargets, and fires Kill triggers. It does nothing
			// once the tree or the release is unavailable.
			if (runtimeTree.IsDisposed) return;
			long releaseId = runtimeTree.ReleaseId;
			//战场释放数据获取
			if (runtimeTree.BattleField.UnAvailableSkill(releaseId)) return;
			DData releaseData = runtimeTree.BattleField.SkillRelease.Get(releaseId);
			releaseData.AddInt("CauseSkillDamage", resDamage); // 统计技能造成的伤害
			// A kill counts only when this hit did positive damage and left the target dead, so a
			// zero-damage hit on a target that is already dead does not count.
			if (resDamage > 0 && target.IsDie) // 凯隐的技能要求
			{
				//击杀
				runtimeTree.Root.DData.SetBoolean("KillTarget", true);
				runtimeTree.MainData.AddInt("KillNum", 1);
				if (recordDie)
				{
					LongArray kill = runtimeTree.Root.DData.Query<LongArray>("KillTargets");
					// The kill list is created on the first recorded kill and kept in the root
					// DData for later hits.
					if (kill == null)
					{
						kill = LongArray.Create(1, true);
						runtimeTree.Root.DData.Set("KillTargets", kill);
					}
					kill.Add(target.Id);
				}
				runtimeTree.SubUnit.SkillComponent.OnTriggerSkill(RefTriggerType.Kill, releaseId, target);
			}
		}

		//技能触发重要逻辑判断
		public bool Trigger_Base(ETRuntimeTree runtimeTree)
		{
			// Gate checked before a behaviour-tree skill fires. It refuses when the IsRelease
			// blackboard flag is set, release is on hold, the battle forbids release, buffs
			// disable skills, or Trigger_Need fails. It also refuses exclusive skills while
			// another skill is running. Release types from MainPassive up skip those later checks.
			if (runtimeTree == null || runtimeTree.SkillConfig == null) return false;

			//禁止释放标记（举例阿拉丁:39009三个头分开时，无彩蛋)
			if (runtimeTree.GetBlackboard().Get<bool>("IsRelease")) return false;
			SkillData skillData = runtimeTree.SubUnit?.SkillComponent?.GetSkillData(runtimeTree.SkillConfig.MainID);
			//技能暂时无法释放（主要被动技能第一部分然后释放主动技能暂时锁定）
			if (skillData?.ReleaseHoldCount > 0) return false;
			//战场限制使用
			if (runtimeTree.SubUnit.UnitData.BattleData.CantRelease > 0) return false;
			//受控类型判断 //主动被动再进行判断（凯隐）
			if (runtimeTree.SubUnit.BuffComponent?.UnableSkill == true) return false;
			//SkillReleaseType小于9的目前是技能触发 //逻辑约束
			if (runtimeTree.SkillConfig.SkillReleaseType >= SkillReleaseType.MainPassive)
			{
				// This relies on the order of SkillReleaseType values: SMainPassive and above
				// pass, and types from MainPassive up to SMainPassive fail.
				if (runtimeTree.SkillConfig.SkillReleaseType >= SkillReleaseType.SMainPassive)
				{
					return true;
				}
				return false;
			}

			//判断技能需求(被需求方)
			if (!Trigger_Need(runtimeTree))
			{
				return false;
			}

			// 不能同时释放两个主动技能 
			if (runtimeTree.SkillConfig.SkillReleaseType == SkillReleaseType.Active
				||  runtimeTree.SkillConfig.AttackAnim > 0
				|| runtimeTree.SkillConfig.Other.QueryBoolean("IsExclusive", false))
			{
				// Active skills, skills with an attack animation and skills flagged IsExclusive
				// cannot start while InSkillCount is above zero.
				if (runtimeTree.SubUnit.SkillComponent.InSkillCount > 0)
				{
					return false;
				}
			}

			return true;
		}

		// 根据技能自己的特性 判断是否可以调用(决定于目标)
		public bool Trigger_Need(ETRuntimeTree runtimeTree)
		{
			// Checks the preconditions of the skill itself; only summon skills have one. The
			// allowed count is SummonNum from the blackboard, lowered to the config's SummonUpper
			// minus the existing summons when the blackboard SummonUpper is positive. Example:
			// SummonNum 3, SummonUpper 4 and 2 existing summons allow 2; with 4 existing the
			// result is 0 and the skill fails.
			if (runtimeTree.SkillConfig == null || runtimeTree.SubUnit == null || runtimeTree.SubUnit.SkillComponent == null)
			{
				return false;
			}
			NPBehave.Blackboard blackboard = runtimeTree.GetBlackboard();
			//召唤相关
			if (runtimeTree.SkillConfig.SkillType == SkillType.Summon)
			{
				int summonMaxNum = blackboard.Get<int>("SummonNum");
				int summonUpper = blackboard.Get<int>("SummonUpper");
				if (summonUpper > 0)
				{
					LongArray existSummon = runtimeTree.DData.Query<LongArray>("SummonUnit");
					if (existSummon != null && existSummon.Count > 0)
					{
						// The blackboard SummonUpper only turns this check on; the limit itself is
						// read from the config.
						summonMaxNum = UnityEngine.Mathf.Min(summonMaxNum, runtimeTree.SkillConfig.SummonUpper - existSummon.Length);
					}
				}
				if (summonMaxNum <= 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Per-frame hit test of a charge against one target. The target is skipped when the
		/// selector or enemy checks reject it, when it was hit within the check interval, or when
		/// the hit-count limit is reached. It is hit when it lies within the vertical band around
		/// the move line and crosses the segment from the last position to the current one, widened
		/// by CheckWeight. A hit deals damage scaled by the release's SkillDamage, fires triggers,
		/// adds the outward or return buffs, and knocks the target back.
		/// </summary>
		public void MoveUpdateAction(ETRuntimeTree runtimeTree, MoveData moveData, 
			SubUnit target, NPGetSkillTarget selectData, Dictionary<long, Fix64> updateDict)
		{
			if (runtimeTree.UnAvailable) return;
			BaseBattleField battleField = runtimeTree.BattleField;
			long releaseId = runtimeTree.ReleaseId;
			DData releaseData = battleField.SkillRelease.Get(releaseId);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			if (selectData != null)
			{
				if (selectData.IsUnitDisable(runtimeTree, target))
					return;
			}
			else
			{
				if (this.IsEnemyDisable(skillData, target, releaseId)) return;
			}
			// updateDict maps a target id to the time since its last hit. Each call adds 0.2 and a
			// hit resets it to 0, so an interval of 0.6 allows the next hit on the third call
			// after a hit. A non-positive interval allows each target only one hit.
			if (updateDict.ContainsKey(target.Id)) //间隔内已经攻击过了
			{
				Fix64 intevel = (Fix64)moveData.CheckInteval;
				if (intevel > Fix64.zero)
				{
					updateDict[target.Id] += 0.2f;
					if (updateDict[target.Id] >= intevel)
						updateDict[target.Id] = Fix64.zero; //重新允许攻击
					else
						return;
				}
				else
					return;
			}
			else if (selectData != null && selectData.GetSkillCount(runtimeTree) > 0 && updateDict.Count >= selectData.GetSkillCount(runtimeTree))
			{
				// A new target is refused once the dictionary already holds as many ids as the
				// selector's skill count.
				return;
			}
			Fix3 movePos = runtimeTree.DData.QueryFix3("Charge_MovePos");
			Fix3 lastPos = runtimeTree.DData.QueryFix3("Charge_LastMovePos");
			bool isTrigger = true;
			Fix64 moveCheckH = (Fix64)moveData.CheckHeight;
			// Castles and castle targets skip the vertical band check.
			if (moveCheckH > Fix64.zero && !target.IsCastle && !target.IsCastleTarget)
			{
				isTrigger = Fix64.Abs(target.Position.y - movePos.y) <= moveCheckH;
			}
			if (isTrigger)
			{
				Fix3 lastPos2 = lastPos;
				Fix3 movePos2 = movePos;
				// Widens the segment backwards at its start and forwards at its end; dir flips the
				// sign when moving left. Example: CheckWeight 0.5 moving right from 2 to 3 tests
				// 1.5 to 3.5.
				int dir = lastPos2.x <= movePos2.x ? 1 : -1;
				Fix64 moveCheckW = (Fix64)(moveData.CheckWeight * dir); //攻击框前后扩展
				if (moveCheckW != Fix64.zero)
				{
					lastPos2.x -= moveCheckW;
					movePos2.x += moveCheckW;
				}
				isTrigger = target.CheckTriggerLine(lastPos2, movePos2, selectData != null && selectData.NoCheckCastle);
			}
			if (isTrigger) //碰撞攻击处理
			{
				//充能瓶普攻前后都一样处理，下一个目标处理
				SingleComponent<SkillHelper>.Instance.BeforeUnitAttacked(skillData, target); //可能扣除掉了地潜
				// Pulling the target out of ground or stealth may still leave it unselectable;
				// such a target is neither hit nor marked.
				if (target.CantSelected) return;
				updateDict[target.Id] = Fix64.zero;
				bool isBack = runtimeTree.DData.QueryBoolean("Charge_Back", false);
				// After the turn, a positive BackDamagePercent replaces DamagePercent. The rate is
				// a percentage.
				Fix64 rate = isBack && moveData.BackDamagePercent > 0 ? moveData.BackDamagePercent : moveData.DamagePercent;
				Fix64 damage_100=skillData.GetDamage(rate/Fix64.hundred);
				//充能瓶根据技能伤害倍数改变
				damage_100*= releaseData.QueryFix64("SkillDamage");
				//有伤害运算 造成普通伤害
				if(damage_100 > 0)
				{
					bool isCrit = SingleComponent<SkillHelper>.Instance.GetIsCrit(skillData, target, releaseId);
					damage_100 *= SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, target, releaseId);
					//跳转目标，计算伤害
					int addHp = target.Damage(skillData.Unit.GetDamage(
						target.Id, damage_100, isCrit, releaseId), isCrit, skillData.Unit.Id, releaseId);
					// AfterDamage receives the value returned by Damage and records the kill when
					// there is one.
					SingleComponent<SkillHelper>.Instance.AfterDamage(runtimeTree, target, addHp, false);
				}
				skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.UpdateTarget, releaseId, target);
				skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.SkillTarget, releaseId, target);
				if (isBack && moveData.BackBuffList.Count > 0)
				{
					SingleComponent<SkillHelper>.Instance.AddBuffs(runtimeTree, skillData, target, moveData.BackBuffList.List, skillData.Unit);
				}
				else
				{
					SingleComponent<SkillHelper>.Instance.AddBuffs(runtimeTree, skillData, target, moveData.BuffList.List, skillData.Unit);
				}
				releaseData.SetBoolean("IsAdd", false);
				skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Buff, releaseId, target);
				Fix64 hitBack = skillData.GetHitBack((Fix64)moveData.HitBack);
				if (hitBack > Fix64.zero && !target.IsDie)
				{
					target.MoveComponent?.PlayHitBack(hitBack, skillData.Forward, skillData.UnitIID);
				}

			}
		}

		/// <summary>
		/// Drives a charge one 0.2 step per frame. It stops when the time runs out, the frame timer
		/// returns false, |x| exceeds 30 + MoveX, or the tree becomes unavailable. With an area the
		/// move covers a fixed distance interpolated over time; without one, speed grows by
		/// acceleration each step. IsBack doubles the total time and turns the move at the far
		/// point. Each step stores Charge_LastMovePos and Charge_MovePos, moves the unit and calls
		/// MoveAction. At the end it waits StayTime and sets MoveDown.
		/// </summary>
		public async ETTask DoMoveTask(ETRuntimeTree runtimeTree, MoveData moveData, Action backAction = null, SubUnit unit = null)
		{
			if (runtimeTree.UnAvailable) return;
			BaseBattleField battleField = runtimeTree.BattleField;
			long releaseId = runtimeTree.ReleaseId;
			DData releaseData = battleField.SkillRelease.Get(releaseId);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			// Waits one frame before reading the start position, and checks availability again
			// because the tree can become unavailable during that wait.
			await skillData.BattleField.FrameTimer.WaitAsync(1);
			if (runtimeTree.UnAvailable) return;
			Fix3 movePos = runtimeTree.DData.QueryFix3("Charge_MovePos");
			Action<Fix3, bool> action = runtimeTree.DData.Query("MoveAction") as Action<Fix3, bool>;
			Fix64 passtime = Fix64.zero;
			int forward = skillData.Forward;
			if (moveData.IsFixDir)
			{
				forward = skillData.Unit.IsRight ? -1 : 1;
			}
			Fix64 area = skillData.GetArea(moveData.Area);
			Fix64 skillTime = skillData.GetLastTime(moveData.LastTime);
			Fix64 speed = moveData.Speed;
			Fix64 acceleration = moveData.Acceleration;
			bool isBack = moveData.IsBack;
			Fix3 startPos = movePos;
			Fix3 chgPos = Fix3.zero;
			if (area > 0) //立绘
			{
				chgPos = Fix3.New(forward * area, Fix64.zero);
				if (skillTime > 0)
				{
					// Whichever of speed or time is missing is derived: area 6 with time 2 gives
					// speed 3, and area 6 with speed 2 gives time 3.
					speed = area / skillTime;
				}
				else if (speed > 0)
				{
					skillTime = area / speed;
				}
				else
				{
					// With neither speed nor time the error is logged, chgPos stays zero, and the
					// loop moves by speed and acceleration instead.
					Log.Error($"技能[{skillData.SkillID}]指定了范围，但是没有设置移动速度或者移动时间");
					chgPos = Fix3.zero;
				}
			}
			// A return trip takes the same time again, so the total time doubles.
			Fix64 lastTime = skillTime * (isBack ? 2 : 1);
			bool checkRange = unit != null; //目标对象
			Fix64 leftLimit = Fix64.zero;
			Fix64 rightLimit = Fix64.zero;
			if (checkRange)
			{
				leftLimit = unit.LeftLimit;
				rightLimit = unit.RightLimit;
			}
			bool backMove = isBack;
			bool isFlip = false;
			while (true)
			{
				if (runtimeTree.UnAvailable) break; //战场释放数据获取
				Fix64 passInterval = 0.2f;
				if (passInterval == Fix64.zero)
				{
					await battleField.FrameTimer.WaitAsync(1);
					continue; // 防止死循环
				}
				passtime += passInterval;
				// On the outward leg passtime is clamped at skillTime, so the turn happens exactly
				// at the far point.
				if (backMove && passtime >= skillTime) //移动状态到了
				{
					passtime = skillTime;
				}
				runtimeTree.DData.Set("Charge_LastMovePos", movePos);
				Fix64 lastX; //上一次的位置
				if (chgPos.x != Fix64.zero) //立绘移动
				{
					// After the turn percent is shifted down by 1, so a passtime of 1.5 *
					// skillTime maps to 0.5 of the return leg from the turn point.
					Fix64 percent = passtime / skillTime;
					if (isBack && !backMove)
					{
						percent -= 1; //折返后完成50%的路程
					}
					percent = Fix64.Min(Fix64.one, percent);
					lastX = startPos.x + chgPos.x * percent;
					if (checkRange)
					{
						// Passing the unit's limit on the side it moves toward clamps the position
						// and jumps passtime to the end of the current leg, which forces the turn
						// or the end.
						if (forward < 0 && lastX < leftLimit || forward > 0 && lastX > rightLimit)
						{
							lastX = Fix64.Clamp(lastX, leftLimit, rightLimit);
							if (backMove)
							{
								passtime = skillTime;
							}
							else
							{
								passtime = lastTime;
							}
						}
					}
					Fix64 chgX = lastX - movePos.x;
					movePos.x = lastX;
				}
				else
				{
					// Without an area, speed grows by passtime * acceleration on each step, so the
					// increase itself grows over time.
					speed += passtime * acceleration;
					Fix64 chgX = speed * passInterval * forward;
					lastX = movePos.x + chgX;
					movePos.x = lastX;
				}
				runtimeTree.DData.Set("Charge_MovePos", movePos);
				if (unit != null)
				{
					unit.RefreshBefore(movePos);
					// The flip set at the turn point below is applied here on the following step,
					// after the unit has been moved.
					if (isFlip)
					{
						isFlip = false; //折返翻转
						unit.SetFlipX(!unit.FlipX);
					}
				}
				// At the turn point the direction is reversed, interpolation restarts from the
				// current position, Charge_Back is set for MoveUpdateAction's damage and buff
				// choice, and backAction runs.
				bool isBackPoint = backMove && passtime >= skillTime;
				if (isBackPoint)
				{
					backMove = false;
					isFlip = true;
					runtimeTree.DData.SetBoolean("Charge_Back", true); //是否已经折返
					forward = -forward; //往回怼移动
					startPos = movePos; //以当前位置为起点
					chgPos = Fix3.New(forward * area, Fix64.zero);
					backAction?.Invoke();
				}
				action?.Invoke(movePos, isBackPoint);
				bool ret = await battleField.FrameTimer.WaitAsync(1);
				if (!ret) break;
				// Stops once |x| exceeds 30 + MoveX.
				if (Fix64.Abs(lastX) > 30 + battleField.MoveX) break;
				if (lastTime > 0 && passtime >= lastTime)
				{
					break; //到达时限
				}
			}
			if (!runtimeTree.UnAvailable)
			{
				// Charge_LastMovePos is set to the final position, so both ends of the hit-test
				// segment are that position during the stay.
				Fix64 stayTime = moveData.StayTime;
				if (stayTime > Fix64.zero)
				{
					runtimeTree.DData.Set("Charge_LastMovePos", movePos);
					await battleField.FrameTimer.WaitAsync(stayTime.MicroSec());
				}
			}
			if (!runtimeTree.UnAvailable)
			{
				// MoveDown marks completion and is not set when the tree became unavailable.
				releaseData.SetBoolean("MoveDown", true);
			}
		}

		#region 内容转移处理函数 

		//点增加BUFF
		public void InitBuffId(ETRuntimeTree runtimeTree, SingleBuffData singleBuffData, bool isChild = false)
		{
			// Gives each buff node that has a BuffId but no Id an id from GetUniqueId, recursing
			// into children with isChild set. Nodes that already have an Id keep it, so calling
			// this again renumbers nothing.
			if (singleBuffData.BuffId > 0 && singleBuffData.Id == 0)
			{
				singleBuffData.Id = runtimeTree.GetUniqueId(isChild);
			}
			if (singleBuffData.Child != null && singleBuffData.Child.Count > 0)
			{
				for (int i = 0; i < singleBuffData.Child.Count; i++)
				{
					this.InitBuffId(runtimeTree, singleBuffData.Child[i], true);
				}
			}
		}

		/// <summary>
		/// Adds each buff node in list order; a null list does nothing.
		/// </summary>
		public void AddBuffs(ETRuntimeTree runtimeTree, SkillData skillData, SubUnit target, List<SingleBuffData> buffDatas, SubUnit fromUnit)
		{
			if (buffDatas == null) return;
			for (int i = 0; i < buffDatas.Count; i++)
			{
				SingleComponent<SkillHelper>.Instance.AddBuff(runtimeTree, skillData, target, buffDatas[i], fromUnit);
			}
		}

		/// <summary>
		/// Builds a BuffData from one buff node and applies it to target, recursing into the first
		/// child. A top-level call (no parentBuff) hands the buff to BuffHelper, disposes its local
		/// copy and returns null. A child call returns the built buff for its parent to hold. When
		/// the target already has a top-level buff with this id, only its stack count is updated
		/// and BuffHelper adds it again by id. A stack count of zero or a computed value of zero
		/// makes a top-level call return null.
		/// </summary>
		public BuffData AddBuff(ETRuntimeTree runtimeTree, SkillData skillData, SubUnit target,
			SingleBuffData singleBuffData, SubUnit fromUnit = null, BuffData parentBuff = null)
		{
			if (fromUnit == null) fromUnit = skillData.Unit;
			int buffId = singleBuffData.BuffId;
			// A BuffId of 0 falls back to the id recorded under RecordBuffId.
			int buffIdEx = runtimeTree.DData.QueryInt("RecordBuffId", 0);
			if (buffId == 0 && buffIdEx > 0)
			{   //特殊处理，进度条Buff，从记录中附加Buff
				buffId = buffIdEx;
			}
			UnitBuffConfig cfg;
			if (singleBuffData.ExistCustomType) //动态建立Buff
			{
				cfg = UnitBuffConfigCategory.Instance.Create(singleBuffData.CustomTypeValue);
			}
			else
			{
				cfg = UnitBuffConfigCategory.Instance.Get(buffId);
			}
			if (cfg == null)
			{
				Log.Error($"{skillData.SkillID} 配置了无效的BuffID: {buffId}");
				return null;
			}
			long id = singleBuffData.Id;
			// An Id of 0 uses the skill id, so such buffs of one skill share one slot on the
			// target.
			if (id == 0) id = skillData.SkillID;
			bool isChild = parentBuff != null;
			BuffData tempBuff = target.BuffComponent.GetBuff(id);
			if (!isChild && tempBuff != null && cfg.BuffType == BuffType.SkillShareDamage)
			{
				target.BuffComponent.RemoveBuff(id);
				tempBuff = null;
			}
			int buffOnceCount;
			if (!isChild && tempBuff != null)
			{
				buffOnceCount = this.GetBuffOnceCount(runtimeTree, skillData, singleBuffData, tempBuff);
				if (buffOnceCount == 0)  return null;

				tempBuff.OnceCount = buffOnceCount;
				BuffHelper.Instance.AddBuff(buffId, target, fromUnit, id);
				return tempBuff;
			}
			BuffData buffData = BuffData.Create(cfg);
			buffData.FromSkillRelease = skillData.ReleaseID; //伤害类才设定关联技能
			buffData.FromSkillID = skillData.SkillID;
			buffData.Id = id;
			buffOnceCount = this.GetBuffOnceCount(runtimeTree, skillData, singleBuffData, buffData);
			if (!isChild && buffOnceCount == 0) return null;
			buffData.OnceCount = buffOnceCount;
			bool isValue = buffData.IsValue;

			Fix64 value = singleBuffData.Value;
			if (singleBuffData.ExistValueAttr)
			{
				// With ExistValueAttr, Value holds an attribute reference offset by 99000. A
				// remainder at or above 900 picks a special case, and a smaller one is read as a
				// UnitAttribute.
				var attrNum = value.int_value - 99000;
				if (attrNum >= 900) //存在
				{
					isValue = true;
					switch (attrNum)
					{
						case 903: //图腾技叠加额外加成
							value = runtimeTree.DData.QueryFix64("RecordBuffValue");
							break;
						case 905: //攻击*暴击
							value = skillData.Unit.UnitData.Attack * skillData.Unit.UnitData.CritDamage;
							break;
						default:
							Fix64 customValue = Fix64.zero;
							// Of the other special cases only 906 is resolved, through
							// GetRealValue with 99001; the rest become 1.
							if (attrNum == 906) customValue = 1; //血量判断
							if (customValue > Fix64.zero)
							{
								customValue += 99000;
								value = UnitHelper.Instance.GetRealValue(target?.UnitData, customValue);
							}
							else value = Fix64.one; //特殊处理属性置1
							break;
					}
				}
				else
				{
					UnitAttribute attr = (UnitAttribute)attrNum;
					if (attr == UnitAttribute.Damage) //伤害
					{
						value = skillData.Unit.GetDamageEx(target.Id, false);
					}
					else
					{
						value = UnitHelper.Instance.GetRealValue(skillData.Unit.UnitData, value);
					}
				}
				// When neither the buff nor a special case sets isValue, the value is multiplied
				// by 100.
				if (!isValue)
				{
					value *= Fix64.hundred;
				}
				Fix64 valuePercent = singleBuffData.ValuePercent;
				// TargetNumValuePercent adds that many percent per current target. Example:
				// ValuePercent 50, TargetNumValuePercent 10 and 3 targets give 80, so the value is
				// multiplied by 0.8.
				if (singleBuffData.TargetNumValuePercent > 0)
				{
					int num = Math.Max(0, runtimeTree.GetTargetsNum());
					valuePercent += Fix64.New(singleBuffData.TargetNumValuePercent) * num;
				}
				if (valuePercent > Fix64.zero)
				{
					value *= valuePercent / Fix64.hundred;
				}
				if (!isChild && value == Fix64.zero) return null;
			}
			// The tree's extra percentage and flat bonus apply to every buff, with or without
			// ValueAttr: a value of 10 with 20% and +5 becomes 17.
			value *= 1 + runtimeTree.DData.QueryFix64("ExtBuffValuePercent") / Fix64.hundred;
			value += runtimeTree.DData.QueryFix64("ExtBuffValue");
			// For a top-level call, a positive configured value that ends at zero means the buff
			// is not added.
			if (!isChild && value == Fix64.zero && singleBuffData.Value > 0) return null;
			buffData.Value = value;
			buffData.Prob = singleBuffData.Prop;
			buffData.Area = singleBuffData.Area;
			buffData.DamagePercent = singleBuffData.DamagePercent;
			buffData.EffectId = (int)id;
			// A negative LastTime means forever and is stored as 0. Zero on a top-level buff takes
			// CustomLastTime from the tree, and a child keeps its own value.
			if (singleBuffData.LastTime < 0f)
			{
				buffData.LastTime = Fix64.zero; //极限值永久持续
			}
			else if (singleBuffData.LastTime > 0f || isChild)
			{
				buffData.LastTime = singleBuffData.LastTime;
			}
			else
			{
				Fix64 customLastTime = runtimeTree.QueryFix64("CustomLastTime");
				buffData.LastTime = customLastTime;
			}
			if (singleBuffData.ExistExtEffect)
			{
				buffData.Effect = singleBuffData.Effect;
				buffData.EffectPlace = singleBuffData.EffectPlace;
				buffData.EffectOffset = singleBuffData.EffectOffset.Value.Vector2;
			}
			// A negative MaxCount means unlimited stacking and is stored as 0; zero keeps the
			// config's MaxCount.
			if (singleBuffData.MaxCount != 0)
			{
				if (singleBuffData.MaxCount < 0) buffData.MaxCount = 0; //极限值，无限叠加
				else buffData.MaxCount = singleBuffData.MaxCount; //最大叠加是数量无限
			}
			if (singleBuffData.ExistCheckTime && singleBuffData.CheckTime != 0)
			{
				buffData.CheckTime = singleBuffData.CheckTime;
			}
			buffData.SetTriggerType((MethodTriggerType)singleBuffData.TriggerType);
			bool isBindFrom = (singleBuffData.Flags & MultiBuffFlags.死亡绑定) != 0;
			bool hasOther = singleBuffData.ExistOther || singleBuffData.ExistValueAttr;
			// A new Other DData is created only when something will be written to it. Entries
			// already in Other are copied in first, and later writes go to the new object.
			bool needNewDData = hasOther || isValue || buffData.Other.Count > 0
				|| isBindFrom || (singleBuffData.Flags & MultiBuffFlags.其它) != 0
				|| (singleBuffData.Flags & MultiBuffFlags.前提增益) != 0 || singleBuffData.CustomTarget > 0
				|| singleBuffData.Inteval > 0f || singleBuffData.ForeverBuff || singleBuffData.IsRandomId;
			if (needNewDData)
			{
				DData newDData = new DData();
				if (buffData.Other.Count > 0)
				{
					newDData.Copy(buffData.Other);
				}
				buffData.Other = newDData;
				if (isValue || singleBuffData.ExistValueAttr)
				{
					buffData.Other.SetBoolean("IsValue", true);
				}
				if (singleBuffData.DeepDamage > 0f)
				{
					buffData.Other.SetFix64("DeepDamage", singleBuffData.DeepDamage);
					buffData.Other.SetFix64("DeepDamageValue", singleBuffData.DeepDamageValue);
				}
				if (singleBuffData.Inteval > 0f)
				{
					buffData.Other.SetFix64("TriggerInteval", singleBuffData.Inteval);
				}
				if (singleBuffData.ForeverBuff)
				{
					buffData.Other.SetBoolean("ForeverBuff", true);
				}
				if (singleBuffData.IsRandomId)
				{
					buffData.Other.SetBoolean("RandomId", true);
				}
				// CheckLine means different things by buff type: the accumulate threshold, the
				// period for PeriodSelfBuff, or a low-HP line for any other type.
				if (singleBuffData.CheckLine != 0f)
				{
					if (cfg.BuffType == BuffType.AccumulateCountBuff || cfg.BuffType == BuffType.AccumulateDamageBuff || cfg.BuffType == BuffType.AccumulateHpBuff || cfg.BuffType == BuffType.ElectricReturn)
					{
						buffData.Other.SetFix64("AccumulateCount", singleBuffData.CheckLine);
					}
					else if (cfg.BuffType == BuffType.PeriodSelfBuff)
					{
						buffData.CheckTime = singleBuffData.CheckLine;
					}
					else
					{
						buffData.Other.SetFix64("LowHpLine", singleBuffData.CheckLine);
					}
				}
				if (singleBuffData.CustomTarget > 0)
				{
					buffData.Other.SetInt("CustomTarget", singleBuffData.CustomTarget);
					if (!isChild)
					{
						long customTargetId = 0;
						// For a top-level buff the CustomTarget code resolves to a unit id: 3 is
						// the caster, 4 the target's master, 8 the caster's master, and 7
						// CheckTriggerId from the release data. -1 is stored when there is no
						// master or no release data, and 0 leaves CustomTargetId unset.
						switch (singleBuffData.CustomTarget)
						{
							case 3:
								customTargetId = skillData.Unit.Id;
								break;
							case 4:
								customTargetId = target.IsSummon ? target.MasterID : -1;
								break;
							case 8:
								customTargetId = skillData.Unit.IsSummon ? skillData.Unit.MasterID : -1;
								break;
							case 7: //季霓裳哨兵瞄的吓目标
								long checkTriggerId = runtimeTree.GetReleaseData(false)?.QueryLong("CheckTriggerId", 0) ?? -1;
								customTargetId = checkTriggerId;
								break;
						}
						if (customTargetId != 0)
						{
							buffData.Other.SetLong("CustomTargetId", customTargetId);
						}
					}
				}
				if (singleBuffData.ExistCustomSkillTarget)
				{
					if (singleBuffData.CustomSkillPos > 0)
					{
						buffData.Other.SetInt("CustomSkillPos", singleBuffData.CustomSkillPos);
					}
					if (singleBuffData.CustomSkillTarget > 0)
					{
						buffData.Other.SetInt("CustomSkillTarget", singleBuffData.CustomSkillTarget);
					}
				}
				if (singleBuffData.DamageLimit > 0f)
				{
					buffData.Other.SetFix64("DamageLimit", singleBuffData.DamageLimit);
				}
				if (singleBuffData.TargetNeedBuff > 0)//给指定目标加buff中的指定BUff
				{
					buffData.Other.SetInt("TargetNeedBuffType", singleBuffData.TargetNeedBuff);
				}
				//新增的自定义方法
				if (!string.IsNullOrEmpty(singleBuffData.CustomCheckMethod))
				{
					buffData.Other.SetString("CustomCheckMethod", singleBuffData.CustomCheckMethod);
				}
				if (!string.IsNullOrEmpty(singleBuffData.CustomMethod))
				{
					buffData.Other.SetString("CustomMethod", singleBuffData.CustomMethod);
				}
				if (isBindFrom)
				{
					buffData.Other.SetBoolean("IsBindFrom", isBindFrom);
				}
				
				if (!string.IsNullOrEmpty(singleBuffData.CustomOther))
				{
					DData otherData = new DData(singleBuffData.CustomOther);
					int targetFloor = otherData.QueryInt("TargetFloor", 0);
                    // A TargetFloor of -1 in CustomOther is replaced by the source unit's floor,
                    // or by 1 when it has no unit data.
                    if (targetFloor == -1)
                    {
						otherData.SetInt("TargetFloor", fromUnit.UnitData?.Floor ?? 1);
					}
					buffData.Other.Copy(otherData);
				}
			}
			if (singleBuffData.Child != null && singleBuffData.Child.Count > 0)
			{
				// Only the first child node is built, and it is attached to this buff with
				// AddSonBuff.
				BuffData temp = this.AddBuff(runtimeTree, skillData, target, singleBuffData.Child[0], fromUnit, buffData);
				buffData.AddSonBuff(temp, true, !isChild);
			}
			if (!isChild) //不附加给自己
			{
				// BuffHelper takes the built buff, and this method disposes its own instance and
				// returns null, so this path gives the caller no buff back.
				BuffHelper.Instance.AddBuff(buffData, target, fromUnit);
				buffData.Dispose();
				buffData = null;
			}
			return buffData;
		}

		/// <summary>
		/// Stack count to apply: the node's OnceCount when positive, else the config's, and at
		/// least 1. Special value attributes override it: 901 gives one stack per missing 10% of
		/// the caster's HP, 904 one per missing 20%, and 902 the number of targets. Example: a
		/// caster at 0.35 HP gives (0.65 * 10) = 6 under 901.
		/// </summary>
		private int GetBuffOnceCount(ETRuntimeTree runtimeTree, SkillData skillData, SingleBuffData singleBuffData, BuffData buffData)
		{
			//添加可叠加次数
			int onceCount = buffData.Config.OnceCount;
			if (singleBuffData.OnceCount > 0)
			{
				onceCount = singleBuffData.OnceCount;
			}
			else if (onceCount <= 0)
			{
				onceCount = 1;
			}
			Fix64 value = singleBuffData.Value;
			if (singleBuffData.ExistValueAttr)
			{
				int attrTypeNumber = value.int_value - 99000;
				if (attrTypeNumber >= 900) //存在
				{
					switch (attrTypeNumber)
					{
						case 901: //技能施放者怒气每少10%，增加1层，最大层数：上限10
							onceCount = ((1 - skillData.Unit.HpPercent) * 10).int_value; //15009
							break;
						case 904:
							onceCount = ((1 - skillData.Unit.HpPercent) * 5).int_value; //半狼人
							break;
						case 902:
							onceCount = runtimeTree.GetTargetsNum();
							break;
					}
				}
			}
			return onceCount;
		}

		/// <summary>
		/// Removes the listed buffs by id. Without isArea every listed buff is removed. With isArea
		/// only buffs with no positive LastTime and no AutoDiscardTime in CustomOther are removed.
		/// </summary>
		public void RemoveBuffs(SubUnit target, List<SingleBuffData> buffDatas, bool isArea)
		{
			if (buffDatas == null || target?.BuffComponent == null) return;
			for (int i = 0; i < buffDatas.Count; i++)
			{
				//删除永久区域buff
				if (!isArea || (buffDatas[i].LastTime <= 0f && (string.IsNullOrEmpty(buffDatas[i].CustomOther) || ! buffDatas[i].CustomOther.Contains("AutoDiscardTime"))))
				{
					target.BuffComponent.RemoveBuff(buffDatas[i].Id);
				}
			}
		}

		/// <summary>
		/// Polls key in the tree's DData once per frame and completes when the key is true or the
		/// tree becomes unavailable.
		/// </summary>
		public async ETTask WaitFlag(ETRuntimeTree runtimeTree, string key)
		{
			if (runtimeTree == null) return;
			while (true)
			{
				if (runtimeTree.UnAvailable || runtimeTree.DData.QueryBoolean(key, false))
				{
					break;
				}
				await runtimeTree.BattleField.FrameTimer.WaitAsync(1);
			}
		}

		/// <summary>
		/// Clears every motion override on the target: the names become empty, the attack count 0
		/// and CustomFall false.
		/// </summary>
		public void ResetAnim(SubUnit target)
		{
			if (target == null || target.BattleData == null) return;
			target.BattleData.SetOther("Motion_Idle", string.Empty);
			target.BattleData.SetOther("Motion_Move", string.Empty);
			target.BattleData.SetOther("Motion_Attack", string.Empty);
			target.BattleData.SetOther("Motion_Skill", string.Empty);
			target.BattleData.SetOther("Motion_Die", string.Empty);
			target.BattleData.SetOther("Motion_SkillAtkNum", 0);
			target.BattleData.SetBoolean("Motion_CustomFall", false);
		}

		/// <summary>
		/// Picks a skill position. A battle castle on the given side gives the castle position,
		/// refined to a guard centre by index and column unless isMulti. Otherwise only y changes:
		/// the land centre for multi, the middle band for columns, defaultPos.y when index is 0 or
		/// less and that y is set, the high band for index 3, the middle band for 2, and the land
		/// centre otherwise. Each band's y is its start plus RowInteval times half the maximum row
		/// count.
		/// </summary>
		public Fix3 CheckPos(ETRuntimeTree runtimeTree, BaseBattleField battleField, bool isEnemy, int index, bool isColumn, bool isMulti, Fix3 defaultPos)
		{
			Fix3 position = defaultPos;
			SubUnit castle = battleField.GetCastle(isEnemy);
			if (castle != null && castle.UnitData.IsBattleCastle)
			{
				position = castle.Position;
				if (!isMulti)
				{
					var castleComponent = castle.Logic.GetComponent<CastleComponent>();
					if(castleComponent != null)
					{
						position = castleComponent.GetGuardCenter(index, isColumn);
					}
				}
			}
			else if (isMulti)
			{
				position.y = battleField.BattleInfo.LandCenterY;
			}
			else if (isColumn)
			{
				position.y = battleField.BattleInfo.MiddleStartY + GlobalConstant.RowInteval * SingleComponent<MapComponent>.Instance.GetMaxRow(false) / 2;
			}
			else if (index <= 0 && defaultPos.y != Fix64.zero)
			{
				position.y = defaultPos.y;
			}
			else if (index == 3)
			{
				position.y = battleField.BattleInfo.HighStartY + GlobalConstant.RowInteval * SingleComponent<MapComponent>.Instance.GetMaxRow(false) / 2;
			}
			else if (index == 2)
			{
				position.y = battleField.BattleInfo.MiddleStartY + GlobalConstant.RowInteval * SingleComponent<MapComponent>.Instance.GetMaxRow(false) / 2;
			}
			else
			{
				position.y = battleField.BattleInfo.LandCenterY;
			}
			return position;
		}

		/// <summary>
		/// Replaces x according to posType. 1 gives MoveX. 2 gives RightLimit when the caster is on
		/// the right now and LeftLimit otherwise, and 3 the reverse. 4 and 5 do the same with the
		/// field limits. Any other type keeps pos.
		/// </summary>
		public Fix3 CheckPosCheck(ETRuntimeTree runtimeTree, Fix3 pos, int posType)
		{
			var logic = runtimeTree.BattleField;

			switch(posType)
			{
				case 1: pos.x = logic.MoveX; break;
				case 2: pos.x = runtimeTree.SubUnit.IsRightNow ? logic.BattleInfo.RightLimit : logic.BattleInfo.LeftLimit; break;
				case 3: pos.x = runtimeTree.SubUnit.IsRightNow ? logic.BattleInfo.LeftLimit : logic.BattleInfo.RightLimit; break;
				case 4: pos.x = runtimeTree.SubUnit.IsRightNow ? logic.BattleInfo.RightFieldLimit : logic.BattleInfo.LeftFieldLimit; break;
				case 5: pos.x = runtimeTree.SubUnit.IsRightNow ? logic.BattleInfo.LeftFieldLimit : logic.BattleInfo.RightFieldLimit; break;
			}
				
			return pos;
		}

		/// <summary>
		/// Adds or removes the skill's buffs on target. Inside the area every buff is added, and
		/// onlyLast skips those marked LastSkillDisable. Outside the area the same buffs are
		/// removed, but only when checkArea is off or the config has AreaBuff. Disposed skills,
		/// dead targets and targets without a buff component are ignored.
		/// </summary>
		public void AddBuff(SkillData skillData, SubUnit target, bool inArea, 
							long releaseID = 0L, bool onlyLast = false, bool checkArea = true)
		{
			if (skillData.IsDisposed || target.IsDie || target.BuffComponent == null) return;
			if (inArea)
			{
				if (skillData.BuffDatas != null)
				{
					for (int i = 0; i < skillData.BuffDatas.Count; i++)
					{
						BuffData buffData = skillData.BuffDatas[i];
						if (onlyLast && buffData.Config.LastSkillDisable) continue;
						this.RefreshBuff(skillData, target, buffData, releaseID, true);
					}
				}
				if (skillData.BuffData != null)
				{
					if (!onlyLast || !skillData.BuffData.Config.LastSkillDisable)
					{
						this.RefreshBuff(skillData, target, skillData.BuffData, releaseID, true);
					}
				}
				if (skillData.EndBuffData != null)
				{
					if (!onlyLast || !skillData.EndBuffData.Config.LastSkillDisable)
					{
						this.RefreshBuff(skillData, target, skillData.EndBuffData, releaseID, true);
					}
				}
			}
			else if (!checkArea || skillData.Config.AreaBuff)
			{
				if (skillData.BuffDatas != null)
				{
					for (int i = 0; i < skillData.BuffDatas.Count; i++)
					{
						BuffData buffData = skillData.BuffDatas[i];
						this.RefreshBuff(skillData, target, buffData, releaseID, false);
					}
				}
				this.RefreshBuff(skillData, target, skillData.BuffData, releaseID, false);
				this.RefreshBuff(skillData, target, skillData.EndBuffData, releaseID, false);
			}
		}

		/// <summary>
		/// Adding honours a BuffInteval cooldown kept as NextBuffTime in the release data, and for
		/// SkillBuff skills it counts references on the target's buff. Removal drops one reference
		/// and keeps the buff while references remain, so overlapping areas of one skill remove it
		/// only when the last one lets go.
		/// </summary>
		private void RefreshBuff(SkillData skillData, SubUnit target, BuffData buffData, long releaseID, bool isAdd)
		{
			if (buffData == null || target == null) return;
			bool skillBuff = skillData.Config.QueryBoolean("SkillBuff");
			if (isAdd)
			{
				DData data = skillData.GetReleaseData(false);
				Fix64 buffInteval = buffData.Other.QueryFix64("BuffInteval");
				if (buffInteval > Fix64.zero)
				{
					// Inside the interval this add is skipped.
					if (data.QueryFix64("NextBuffTime") >= skillData.BattleField.FrameTimer.FixedTime) return;
				}
				buffData.FromSkillRelease = releaseID;
				BuffHelper.Instance.AddBuff(buffData, target, skillData.Unit);
				if (skillBuff)
				{
					BuffData buffOne = target.BuffComponent.GetBuff(buffData.Id);
					if (buffOne != null && !buffOne.IsDisposed)
						buffOne.SkillRefCount++;
				}

				if (buffInteval > Fix64.zero)
				{
					data.SetFix64("NextBuffTime", skillData.BattleField.FrameTimer.FixedTime + buffInteval);
				}
				return;
			}
			if(skillBuff)
			{
				BuffData buffOne = target.BuffComponent.GetBuff(buffData.Id);
				if (buffOne != null && !buffOne.IsDisposed)
				{
					buffOne.SkillRefCount--;
					if (buffOne.SkillRefCount > 0) return;
				}
			}
			if (target.BuffComponent.ExistBuff(buffData.Id))
			{
				target.BuffComponent.RemoveBuff(buffData.Id);
			}
		}

		/// <summary>
		/// Scales the buff's Value or DamagePercent by the release's effect multiplier when
		/// EffectAddition is in 200–227 and names SkillValue or SkillDamagePercent. It does nothing
		/// when the multiplier is 1 or isRefresh is set.
		/// </summary>
		public void RefreshBuff(BuffData buffData, long releaseID, bool isRefresh = false)
		{
			if (buffData.BattleField == null || buffData.BattleField.UnAvailableSkill(releaseID)) return;
			int attr = buffData.Other.QueryFix64("EffectAddition").int_value;
			if (attr >= 200 && attr <= 227)
			{
				Fix64 rate = this.GetEffectValue(buffData.BattleField, releaseID);
				if (rate == Fix64.one) return; //没有变化
				if (isRefresh) return;
				switch ((UnitAttribute)attr)
				{
					case UnitAttribute.SkillValue:
						buffData.Value *= rate;
						break;
					case UnitAttribute.SkillDamagePercent:
						buffData.DamagePercent *= rate;
						break;
				}
			}
		}

		/// <summary>
		/// Birth position of a summon. y comes from the row through MapComponent, as land unless
		/// UnitSite is 2. x comes from the battle limit on the side opposite the caster's IsRight,
		/// allowing for the summon's body width, and is then shifted forward by offsetX.
		/// </summary>
		public Fix3 GetSummonPos(SkillData skillData, int summonId, int row, Fix64 offsetX = default(Fix64))
		{
			UnitConfig cfg = UnitConfigCategory.Instance.Get(summonId);
			Fix64 posY = SingleComponent<MapComponent>.Instance.GetLoadY(row, cfg.UnitSite != 2, skillData.BattleField);
			Fix64 posX = skillData.Unit.BattleField.GetBattleLimit(!skillData.Unit.IsRight, false, posY, GlobalConstant.DefaultBody + cfg.BodyWidth, cfg.UnitSite == 1);
			posX += offsetX * skillData.Forward;
			Fix3 birthPos = Fix3.New(posX, posY);
			return birthPos;
		}

		/// <summary>
		/// Computes the row position, then builds and loads the summon there.
		/// </summary>
		public SubUnit LoadSummon(SkillData skillData, int summonId, int row, long releaseID, Fix64 offsetX = default(Fix64))
		{
			Fix3 birthPos = this.GetSummonPos(skillData, summonId, row, offsetX);
			return this.LoadSummonEx(skillData, summonId, birthPos, releaseID);
		}

		/// <summary>
		/// A summon takes the caster's level, except that an enemy boss uses the battle's EnemyLv
		/// when a normal or multi-PvE battle field sets it.
		/// </summary>
		public int GetSummonLv(SkillData skillData)
		{
			int lv = skillData.Unit.UnitData.Level;
			if (skillData.Unit.IsEnemy && skillData.Unit.UnitData.IsBoss)
			{
				NormalBattleField battleField = skillData.BattleField as NormalBattleField;
				if (battleField != null && battleField.EnemyLv > 0)
				{
					lv = battleField.EnemyLv;
				}
				else
				{
                    MultiplePveBattleField pvePlayer = skillData.BattleField as MultiplePveBattleField;
                    if (pvePlayer != null && pvePlayer.EnemyLv > 0)
                    {
                        lv = pvePlayer.EnemyLv;
                    }
                }
			}
			return lv;
		}

		/// <summary>
		/// Unless ignoreLand is set, a land summon placed above row 9's height plus 0.3 is moved
		/// down to row 5 and pulled back to the battle limit if it lies beyond it. The unit is then
		/// created and passed to OnLoadSummon.
		/// </summary>
		public SubUnit AfterCreateSummonData(SkillData skillData, long releaseID,
			Fix3 birthPos, UnitData summonData, string animName = null, 
			string idleAnime = "Idle", bool ignoreLand = false)
		{
			if (summonData.IsLand && !ignoreLand) //部分召唤类需要座位良好
			{
				Fix64 birthY = SingleComponent<MapComponent>.Instance.GetLoadY(9, summonData.RefData.UnitSite != 2, skillData.BattleField);
				if (birthPos.y > birthY + 0.3f)
				{
					birthPos.y = SingleComponent<MapComponent>.Instance.GetLoadY(5, true, summonData.BattleField);
					Fix64 temp = skillData.Unit.BattleField.GetBattleLimit(
						!summonData.IsRight, false, birthPos.y, GlobalConstant.DefaultBody + summonData.RefData.BodyWidth, summonData.IsLand);
					if (summonData.IsEnemy && birthPos.x > temp || !summonData.IsEnemy && birthPos.x < temp)
					{
						birthPos.x = temp;
					}
				}
			}
			SubUnit unit = UnitFactory.CreateSummon(summonData, birthPos);
			this.OnLoadSummon(skillData, unit, releaseID, animName:  animName, idleAnime: idleAnime);
			return unit;
		}

		/// <summary>
		/// Builds summon data at GetSummonLv's level from the skill config and loads it at
		/// birthPos.
		/// </summary>
		public SubUnit LoadSummonEx(SkillData skillData, int summonId, Fix3 birthPos, long releaseID)
		{
			int lv = this.GetSummonLv(skillData);
			UnitData summonData = this.CreateSummonData(summonId, lv, skillData.Config, skillData.Unit.UnitData, releaseID);
			return this.AfterCreateSummonData(skillData, releaseID, birthPos, summonData, idleAnime: "Idle");
		}

		/// <summary>
		/// Plays the summon's entrance and then activates it. The activation action adds attack and
		/// movement components for races below Doctor, initialises the unit, publishes summon
		/// messages and triggers, adds summon buffs, and reports new enemies. It also ties
		/// Summon_Item summons to their master's death, makes the unit selectable, and releases the
		/// retain. If the battle ended or the release is gone by then, the unit is removed instead.
		/// </summary>
		public void OnLoadSummon(SkillData skillData, SubUnit unit, long releaseID, bool addBuff = true, string animName = null, string idleAnime = "Idle")
		{
			if (string.IsNullOrEmpty(animName))
			{
				animName = skillData.Config == null ? "0" : skillData.Config.SummonAnim;
			}
			// The release is retained here so its data lasts through the animation; the matching
			// RefRelease is on the success path of the action below.
			BaseBattleField battleField = skillData.BattleField;
			//防止销毁战场
			battleField.SkillRelease.RefRetain(releaseID, 1);
			long unitId = unit.Id;
			//加入召唤物列表
			skillData.InSummonUnit?.Add(unitId);
			skillData.Unit?.AddSummonId(unitId);

			Action action = () =>
			{
				bool abort = !battleField.InBattle;
				if (!abort)
				{
					abort = battleField.UnAvailableSkill(releaseID); //可用判断
				}
				if (!abort)
				{
					DData releaseData = battleField.SkillRelease.Get(releaseID);
					SkillSubType skillType = (SkillSubType)unit.BattleData.QueryInt("SummonType");
					if ((int)unit.RefData.UnitRace < (int)UnitRace.Doctor)
					{
						//工具人不可攻击
						unit.Logic.AddComponent<AttackComponent>();
						unit.Logic.AddComponent<UnitPathComponent>();
						unit.Logic.AddComponent<UnitMoveComponent>();
					}
					unit.OnInited();
					unit.BattleField.MsgManager.Publish("AfterSummon", releaseID, unit);
					skillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.AfterSummon, unit);
					unit.BattleField.MsgManager.Publish("BattleCheckAfterSummon", skillData, unit);
					//召唤物激活buff
					if (addBuff && skillData.Config.SkillType == SkillType.Summon)
					{
						this.AddBuff(skillData, unit, true, releaseID, false, true);
					}
					//通知客户端添加新的敌人
					if (unit.IsEnemy && ! unit.UnitData.IsInvincible && !MapComponent.IsPlayerBattle(unit.BattleType))
					{
						if (!releaseData.ContainsKey("UpdateHp")) unit.BattleField.MsgManager.Publish("AddNewEnemy", unit.UnitData.Hp, unit.Id);
						
						//体能消耗
						if(unit.UnitData.IsMonster && !unit.RefData.IsSummon)
						{
							unit.BattleField.MsgManager.Publish("MonsterAppear", unit.UnitData.UnitId, unit.UnitData.Level);

						}
					}
					if (skillType == SkillSubType.Summon_Item)
					{
						skillData.Unit.OnDead += () =>
						{
							unit.ForceDead();
						};
					}
					unit.ReleaseCanSelect();
					unit.OnBattleUpdate();
					skillData.InSummonUnit?.Remove(unit.Id);
					battleField.SkillRelease.RefRelease(releaseID);
					return;
				}
				battleField.BattleUnit?.RemoveBattleUnit(unitId);
			};
			
			//播放召唤
			if (!string.IsNullOrEmpty(animName))
			{
				// An animation name of "0" means no entrance: the idle animation plays and
				// activation runs at once.
				if ("0".Equals(animName))
				{
					unit.SpineBone?.Play(idleAnime);
					action();
					return;
				}
				// Names starting with Summon_ are dispatched through InvokeSummonAnim to the
				// method of the same name.
				if (animName.StartsWith("Summon_", StringComparison.Ordinal))
				{
					this.InvokeSummonAnim(animName, skillData, unit, action);
					return;
				}
				unit.SpineBone.Play(animName, 1f, () =>
				{
					unit.SpineBone?.Play(idleAnime);
					action?.Invoke();
				});
			}
			else
			{
				// 使用默认登场
				if (unit.SpineBone != null)
				{
					unit.SpineBone.PlaySummon(true, () =>
					{
						unit.SpineBone?.Play(idleAnime);
						action?.Invoke();
					});
				}
				else
				{
					unit.SpineBone?.Play(idleAnime);
					action();
				}
			}
		}

		/// <summary>
		/// Creates the base unit for summonId at level on the master's team, then applies the
		/// config-driven setup.
		/// </summary>
		public UnitData CreateSummonData(int summonId, int level, UnitSkillConfig skillConfig, UnitData masterData, long releaseID = 0L)
		{
			UnitData unitData = masterData.BattleField.BattleUnit.CreateSummon(masterData.TeamData, summonId, level);
			return this.CreateSummonData(unitData, skillConfig, masterData, releaseID);
		}

		/// <summary>
		/// Turns summonData into a summon of masterData according to skillConfig. It copies bound
		/// attributes, team priority, AI and attack count, records the master and the skill, sets
		/// attack, HP and other stats as percentages of the master, and sets the life time.
		/// Summon_Component and Summon_Item summons become invincible instead of timed. Returns the
		/// same object after RefreshDynamic.
		/// </summary>
		public UnitData CreateSummonData(UnitData summonData, UnitSkillConfig skillConfig, UnitData masterData, long releaseID = 0L)
		{
			this.CopyMasterAttr(summonData, masterData, skillConfig.SkillSubType);
			//繼承佇列等
			summonData.PriorityTeamNo = masterData.PriorityTeamNo;
			//继承AI
			summonData.UnitAi = masterData.UnitAi;
			//标记为召唤物
			summonData.IsSummon = true;
			summonData.BattleData.AtkCount = masterData.AtkCount;

			summonData.MasterID = masterData.Id;
			summonData.MasterSkill = skillConfig.MainID;
			// Summon_Config skills take stats only from the config; other sub types fall back to
			// the summon's own reference data.
			bool needCheck = skillConfig.SkillSubType != SkillSubType.Summon_Config;
			//优先级召唤物的属性变化
			if (skillConfig.DamagePercent > 0)
			{
				// The attack percentage is DamagePercent passed through GetDamagePercent, plus
				// SummonDamageEx as a percentage and SummonStrengthen in typed battles, then
				// divided by 100 and multiplied by the effect multiplier. Example: 150% with no
				// bonuses and effect 1 gives 1.5, so a master attack of 200 gives a summon attack
				// of 300.
				Fix64 dmgParam = skillConfig.DamagePercent;
				//召唤技需要参考不同配置的伤害比例：提升技能增幅
				dmgParam = this.GetDamagePercent(skillConfig, masterData, dmgParam);
				
				//受嘲讽影响的召唤物全伤害附加
				dmgParam += masterData.UnitAttr.Get("SummonDamageEx") * Fix64.hundred;
				if (masterData.BattleField != null && masterData.BattleField.BattleType > 0)
				{
					//世界战斗的怨恨值属性
					dmgParam += masterData.SummonStrengthen;
				}
				dmgParam /= Fix64.hundred;
				dmgParam *= this.GetEffectValue(summonData.BattleField, releaseID);
				// Physical and magic attacks are both computed. The summon's attack type decides
				// which one is written, and any other type gets both.
				int dmgValue = (masterData.GetAttack(AtkType.Physical) * dmgParam).int_value;
				int dmgValueEx = (masterData.GetAttack(AtkType.Magic) * dmgParam).int_value;
				if (summonData.AtkType == AtkType.Physical)
				{
					summonData.BattleData.SetSpecialAttr("Atn", dmgValue, false);
				}
				else if (summonData.AtkType == AtkType.Magic)
				{
					summonData.BattleData.SetSpecialAttr("Int", dmgValueEx, false);
				}
				else // 极特殊情况
				{
					summonData.BattleData.SetSpecialAttr("Atn", dmgValue, false);
					summonData.BattleData.SetSpecialAttr("Int", dmgValueEx, false);
				}
			}

			// The HP percentage is the config's SummonHpPercent, or the summon's reference Hp when
			// that is zero and the sub type is not Summon_Config. 40 with a master HP of 1000
			// gives 400.
			Fix64 csPrecent = skillConfig.SummonHpPercent;
			if (csPrecent == Fix64.zero && needCheck)
			{
				csPrecent = summonData.RefData.Hp;
			}
			if (csPrecent > Fix64.zero)
			{
				summonData.BattleData.SetSpecialAttr("Hp", (masterData.Hp * csPrecent / 100).int_value, false);
			}


			SetSummonAttr(summonData, "Def", masterData, skillConfig);
			SetSummonAttr(summonData, "Res", masterData, skillConfig);
			SetSummonAttr(summonData, "Crit", masterData, skillConfig);
			SetSummonAttr(summonData, "CritDamage", masterData, skillConfig);
			SetSummonAttr(summonData, "AtkSpeed", masterData, skillConfig);
			SetSummonAttr(summonData, "HitValue", masterData, skillConfig);
			SetSummonAttr(summonData, "DodgeValue", masterData, skillConfig);

			// The master's air and land summon damage attributes are copied into the summon's
			// Summon group.
			var group = summonData.Groups.GetGroup((long)HotfixAttrGroupId.Summon, true);
			group.AddAttr("SummonAirDamage", masterData.UnitAttr.Get("SummonAirDamage"));
			group.AddAttr("SummonLandDamage", masterData.UnitAttr.Get("SummonLandDamage"));

			summonData.BattleData.SetOther("SummonType", (int)skillConfig.SkillSubType);
			//工具人体术场是无敌的
			switch (skillConfig.SkillSubType)
			{
				case SkillSubType.Summon_Component: //电池
				case SkillSubType.Summon_Item:      //无敌
					summonData.Invincible = true;
					break;
				default:
					{
						// Life time = SummonTime + SkillUp * SummonGrowTime, capped by a positive
						// SummonLimitTime, then plus the master's SummonTime and times
						// GetExSummonTime. Example: 10 + 2 * 1 = 12 under a cap of 15, plus 3,
						// times 1.2 gives 18. A result of zero or less is stored unchanged.
						Fix64 lifeTime = skillConfig.SummonTime + masterData.SkillUp * skillConfig.SummonGrowTime;
						//最大值判定
						if (skillConfig.SummonLimitTime > 0 && lifeTime.flt_value > skillConfig.SummonLimitTime)
						{
							lifeTime = skillConfig.SummonLimitTime;
						}
						//生命时间影响：包含瞬狱召唤类
						if (lifeTime > 0)
						{
							lifeTime += masterData.SummonTime;
							if (GlobalConstant.PrintBattleLog)
							{
								summonData.BattleField.BattleInfo.AddLog($"召唤物[{UnitHelper.Instance.GetName(summonData.UnitId)}] 存活时间：{lifeTime}", summonData.IsEnemy);
							}
							lifeTime *= this.GetExSummonTime(summonData.BattleField, releaseID);
						}
						summonData.UnitAttr.Refresh("LifeTime", PropertyValue.Create(lifeTime)); //国服男爵
					}
					break;
			}

			// Typed battles publish AfterSummonData before the final RefreshDynamic.
			if (summonData.TeamData.BattleType != BattleType.None)
			{
				summonData.BattleField.MsgManager.Publish("AfterSummonData", skillConfig.Id, summonData.Id, releaseID);
			}
			summonData.RefreshDynamic();
			return summonData;
		}


		/// <summary>
		/// Version driven by DData: the percentages come from keys in data such as SummonDamage and
		/// SummonHpPercent, and subType is given explicitly. The attack percentage is scaled by the
		/// release's SkillDamage while the release is available. Without a release id the summon
		/// can take a model that matches the master's synced skin. The life time comes from
		/// SummonTime in data.
		/// </summary>
		public UnitData CreateSummonData(UnitData summonData, UnitSkillConfig skillConfig, UnitData masterData, SkillSubType subType, DData data, long releaseID = 0L)
		{
			this.CopyMasterAttr(summonData, masterData, subType);
			summonData.PriorityTeamNo = masterData.PriorityTeamNo;
			//继承AI
			summonData.UnitAi = masterData.UnitAi;
			//标记为召唤物
			summonData.IsSummon = true;
			summonData.BattleData.AtkCount = masterData.AtkCount;


			summonData.MasterID = masterData.Id;
			summonData.MasterSkill = skillConfig.MainID;
			//优先级召唤物的属性变化
			Fix64 summonDamage = this.GetSummonAttrPercent(summonData, "SummonDamage", data, subType);
			if (summonDamage > 0)
			{
				Fix64 dmgParam = summonDamage;
				//召唤技需要参考不同配置的伤害比例：提升技能增幅[3051渡鸦之力没有效果不应该参与计算]
				if (!summonData.BattleField.UnAvailableSkill(releaseID))
				{
					var releaseData = summonData.BattleField.SkillRelease.Get(releaseID);
					dmgParam *= releaseData.QueryFix64("SkillDamage");
				}

				//受嘲讽影响的召唤物全伤害附加
				dmgParam += masterData.UnitAttr.Get("SummonDamageEx") * Fix64.hundred;
				if (masterData.BattleField != null && masterData.BattleField.BattleType > 0)
				{
					//世界战斗的怨恨值属性
					dmgParam += masterData.SummonStrengthen;
				}
				dmgParam /= Fix64.hundred;
				dmgParam *= this.GetEffectValue(summonData.BattleField, releaseID);
				// One value from the master's Attack is written to whichever attack stats apply to
				// the summon.
				int dmgValue = (masterData.Attack * dmgParam).int_value;
				if (summonData.AtkType == AtkType.Physical)
				{
					summonData.BattleData.SetSpecialAttr("Atn", dmgValue, false);
				}
				else if (summonData.AtkType == AtkType.Magic)
				{
					summonData.BattleData.SetSpecialAttr("Int", dmgValue, false);
				}
				else
				{
					summonData.BattleData.SetSpecialAttr("Atn", dmgValue, false);
					summonData.BattleData.SetSpecialAttr("Int", dmgValue, false);
				}
			}
			this.SetSummonAttr(summonData, "SummonHpPercent", "Hp", masterData, data, subType);
			this.SetSummonAttr(summonData, "SummonDefPercent", "Def", masterData, data, subType);
			this.SetSummonAttr(summonData, "SummonResPercent", "Res", masterData, data, subType);
			this.SetSummonAttr(summonData, "SummonCrit", "Crit", masterData, data, subType);
			this.SetSummonAttr(summonData, "SummonCritDamage", "CritDamage", masterData, data, subType);
			this.SetSummonAttr(summonData, "SummonAtkSpeed", "AtkSpeed", masterData, data, subType);
			this.SetSummonAttr(summonData, "SummonHit", "HitValue", masterData, data, subType);
			this.SetSummonAttr(summonData, "SummonDodge", "DodgeValue", masterData, data, subType);
			// Skins come from SummonSkins. When SummonSkinModels has an entry at the same index,
			// that model name replaces the skin.
			if (releaseID == 0)
			{
				var skins = skillConfig.Other.QueryStringList("SummonSkins");
				if (skins != null)
				{
					var skin = masterData.GetSyncSkin(skins);
					if(skin != null)
					{
						var models = skillConfig.Other.QueryStringList("SummonSkinModels");
						if (models != null)
                        {
							var index = skins.IndexOf(skin);
							if(index >= 0 && models.Count > index)
                            {
								skin = models[index];
                            }
                        }
						summonData.DisplayCfg.RefreshConfigModel(skin, false);
					}
				}
			}

			var group = summonData.Groups.GetGroup((long)HotfixAttrGroupId.Summon, true);
			group.AddAttr("SummonAirDamage", masterData.UnitAttr.Get("SummonAirDamage"));
			group.AddAttr("SummonLandDamage", masterData.UnitAttr.Get("SummonLandDamage"));
			summonData.BattleData.SetOther("SummonType", (int)subType);

			switch (subType)
			{
				case SkillSubType.Summon_Component: //电池
				case SkillSubType.Summon_Item:      //无敌
			        summonData.Invincible = true;
			        break;
				default:
					{
						Fix64 lifeTime = data.QueryFix64("SummonTime");
						if (lifeTime > 0)
						{
							lifeTime += masterData.SummonTime;
							lifeTime *= this.GetExSummonTime(summonData.BattleField, releaseID);
							if (GlobalConstant.PrintBattleLog)
							{
								summonData.BattleField.BattleInfo.AddLog($"召唤物[{UnitHelper.Instance.GetName(summonData.UnitId)}] 存活时间：{lifeTime}", summonData.IsEnemy);
							}
						}
						// NoLifeHp in data is copied onto the summon's battle data.
						if (data.QueryBoolean("NoLifeHp", false))
						{
							//不产生氢气
							summonData.BattleData.SetBoolean("NoLifeHp", true);
						}
						summonData.UnitAttr.Refresh("LifeTime", PropertyValue.Create(lifeTime)); //国服男爵
					}
					break;
			} 

			if (summonData.TeamData.BattleType != BattleType.None)
			{
				summonData.BattleField.MsgManager.Publish("AfterSummonData", skillConfig.Id, summonData.Id, releaseID);
			}
			summonData.RefreshDynamic();
			return summonData;
		}

		/// <summary>
		/// For the Default and Summon_Invincible sub types, each attribute in SummonBindAttrs that
		/// the master has is copied from its base value into the summon's Summon group. Other sub
		/// types copy nothing.
		/// </summary>
		private void CopyMasterAttr(UnitData summonData, UnitData masterData, SkillSubType subType)
		{
			//灵气之域：绑定精神属性
			if (subType == SkillSubType.Default || subType == SkillSubType.Summon_Invincible)
			{
				AttrConfig.SummonBindAttrs.Foreach(attrKey =>
				{
					var attr = masterData.UnitAttr.GetBaseAttr(attrKey);
					if (attr != null)
					{
						summonData.Groups.SetGroupValue((long)HotfixAttrGroupId.Summon, attrKey, attr.Value, true);
					}
				});
			}
		}

		/// <summary>
		/// Sets attrType on the summon to the master's value times the rate from
		/// GetSummonAttrPercent, read as a percentage; Hp, Def and Res are truncated to whole
		/// numbers. A rate of zero or less leaves the attribute unchanged.
		/// </summary>
		public void SetSummonAttr(UnitData summonData, string attrType, UnitData masterData, UnitSkillConfig skillConfig)
		{
			Fix64 valueRate = this.GetSummonAttrPercent(summonData, attrType, skillConfig);
			if (valueRate > Fix64.zero)
			{
				Fix64 value = masterData.GetAttrValue(attrType) * valueRate / Fix64.hundred;
				if (attrType == "Hp" || attrType == "Def" || attrType == "Res")
				{
					value = value.int_value;
				}
				summonData.BattleData.SetSpecialAttr(attrType, value, false);
			}
		}

		/// <summary>
		/// The rate key is built by SimpleString.GetString from "Summon" and attrType, read from
		/// the config's Other data and resolved with GetRealValue. Without it, skills that are not
		/// Summon_Config read the summon's reference value for attrType.
		/// </summary>
		public Fix64 GetSummonAttrPercent(UnitData summonData, string attrType, UnitSkillConfig skillConfig)
		{
			Fix64 valueRate = skillConfig.Other.QueryFix64(SimpleString.GetString("Summon", attrType));
			if (valueRate > Fix64.zero)
			{
				valueRate = UnitHelper.Instance.GetRealValue(summonData, valueRate, skillConfig);
			}
			else if (skillConfig.SkillSubType != SkillSubType.Summon_Config)
			{
				valueRate = summonData.RefData.GetValue(attrType);
			}
			return valueRate;
		}

		/// <summary>
		/// DData version of SetSummonAttr: summonAttrType is the key read from data, and attrType
		/// is the stat written. Example: a rate of 50 plus a SummonStrengthen of 10 on Def 300
		/// gives 180.
		/// </summary>
		public void SetSummonAttr(UnitData summonData, string summonAttrType, string attrType, UnitData masterData, DData data, SkillSubType summonType)
		{
			Fix64 valueRate = this.GetSummonAttrPercent(summonData, summonAttrType, data, summonType);
			if (valueRate > Fix64.zero)
			{
				if (attrType == "Hp" || attrType == "Def" || attrType == "Res")
				{
					if(masterData.BattleField != null && masterData.BattleField.BattleType > 0)
					{
						//世界战斗的怨恨值属性
						valueRate += masterData.SummonStrengthen;
						//受嘲讽影响的召唤物全属性附加
						var lifeUp = masterData.GetSummonExAttrValue(attrType);
						valueRate += lifeUp;
					}
				}
				Fix64 value = masterData.GetAttrValue(attrType) * valueRate / Fix64.hundred;
				if (attrType == "Hp" || attrType == "Def" || attrType == "Res")
				{
					value = value.int_value;
				}
				summonData.BattleData.SetSpecialAttr(attrType, value, false);
			}
		}

		/// <summary>
		/// Reads the rate from data and resolves it with GetRealValue. When it is not positive and
		/// the type is not Summon_Config, the summon's reference value is used instead. An empty
		/// key skips the data lookup.
		/// </summary>
		public Fix64 GetSummonAttrPercent(UnitData summonData, string attrType, DData data, SkillSubType summonType)
		{
			Fix64 valueRate = string.IsNullOrEmpty(attrType) ? Fix64.zero : data.QueryFix64(attrType);
			if (valueRate > Fix64.zero)
			{
				valueRate = UnitHelper.Instance.GetRealValue(summonData, valueRate);
			}
			else if (summonType != SkillSubType.Summon_Config)
			{
				valueRate = summonData.RefData.GetValue(attrType);
			}
			return valueRate;
		}

		/// <summary>
		/// Release-id version of the charge hit test. Positions come from MovePos and LastMovePos
		/// in the release data, the band sizes from MoveCheckH and MoveCheckW in the skill's Other
		/// data, the repeat interval from the config's CheckTime, and the damage from MoveDamage.
		/// Kills are flagged and triggered here directly rather than through AfterDamage. On the
		/// return leg a BackBuff id replaces the skill's usual buffs.
		/// </summary>
		public void MoveUpdateAction(BaseBattleField battleField, long releaseID, SubUnit target, Dictionary<long, Fix64> updateDict, Fix64 height)
		{
			if (battleField.UnAvailableSkill(releaseID)) return;
			DData releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			if (SingleComponent<SkillHelper>.Instance.IsEnemyDisable(skillData, target, releaseID)) return;
			if (updateDict.ContainsKey(target.Id))
			{
				if (skillData.Config.CheckTime > Fix64.zero)
				{
					updateDict[target.Id] += 0.2f;
					if (updateDict[target.Id] >= skillData.Config.CheckTime)
						updateDict[target.Id] = Fix64.zero; //重新允许攻击
					else
						return;
				}
				else
					return;
			}
			Fix3 movePos = releaseData.QueryFix3("MovePos");
			Fix3 lastPos = releaseData.QueryFix3("LastMovePos");
			bool isTrigger = true;
			Fix64 moveCheckH = skillData.Other.QueryFix64("MoveCheckH");
			if (moveCheckH > Fix64.zero && !target.IsCastle && !target.IsCastleTarget)
			{
				isTrigger = Fix64.Abs(target.Position.y - movePos.y) <= moveCheckH;
			}
			if (isTrigger)
			{
				Fix3 lastPos2 = lastPos;
				Fix3 movePos2 = movePos;
				// The widening uses the skill's facing, read from skillData.Forward.
				Fix64 moveCheckW = skillData.Other.QueryFix64("MoveCheckW") * skillData.Forward; //攻击框前后扩展
				if (moveCheckW != Fix64.zero)
				{
					lastPos2.x -= moveCheckW;
					movePos2.x += moveCheckW;
				}
				isTrigger = target.CheckTriggerLine(lastPos2, movePos2);
			}
			if (isTrigger) //碰撞攻击处理
			{
				//充能瓶普攻前后都一样处理，下一个目标处理
				SingleComponent<SkillHelper>.Instance.BeforeUnitAttacked(skillData, target); //可能扣除掉了地潜
				if (target.CantSelected) return;
				updateDict[target.Id] = Fix64.zero;
				Fix64 moveDamage = releaseData.QueryFix64("MoveDamage");
				if (moveDamage > 0)
				{
					if (!string.IsNullOrEmpty(skillData.Config.HitMagic))
					{
						EffectFactory.Create(skillData.Config.HitMagic, target.Position, battleField, Fix64.zero, false);
					}
					bool isCrit = SingleComponent<SkillHelper>.Instance.GetIsCrit(skillData, target, releaseID);
					int addHp = target.Damage(skillData.Unit.GetDamage(target.Id, moveDamage * SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, target, releaseID), isCrit, releaseID), isCrit, skillData.Unit.Id, releaseID);
					if (addHp > 0 && target.IsDie)
					{
						releaseData.SetBoolean("KillTarget", true);
						skillData.SkillComponent.OnTriggerSkill(RefTriggerType.Kill, releaseID, target);
					}
					skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.UpdateTarget, releaseID, target);
					skillData.SkillComponent?.OnTriggerSkill(RefTriggerType.SkillTarget, releaseID, target); //扇舞逻辑脚本修改
				}
				bool isBack = releaseData.QueryBoolean("MoveBack", false);
				int backBuff = skillData.Other.QueryInt("BackBuff", 0);
				if (isBack && backBuff > 0) //折返的时候附加指定Buff
				{
					target.BuffComponent?.AddBuff(backBuff, skillData.Unit, true);
				}
				else //充能瓶Buff应该用SkilLData
				{
					SingleComponent<SkillHelper>.Instance.AddBuff(skillData, target, true, releaseID, false);
				}
				// Knock-back points away from the skill's position.
				if (skillData.HitBackDist > Fix64.zero && !target.IsDie)
				{
					target.MoveComponent?.PlayHitBack(skillData.HitBackDist, skillData.Position.x <= target.Position.x ? 1 : -1, skillData.UnitIID);
				}
			}
		}

		//充能瓶移动：从bullet中拷贝过来的
		public async ETTask DoMoveTask(BaseBattleField battleField, long releaseID, Action backAction = null, SubUnit unit = null)
		{
			// Release-id version of DoMoveTask. Time, area and speed come from skill data and
			// config, Move_Back adds a return trip, and Move_Stay waits SummonTime at the end. The
			// loop stops once |x| exceeds 30. After the move it releases the related skills at the
			// end position, and it sets MoveDown even when the release has become unavailable.
			if (battleField.UnAvailableSkill(releaseID)) return;
			DData releaseData = battleField.SkillRelease.Get(releaseID);
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			await battleField.FrameTimer.WaitAsync(1);
			if (battleField.UnAvailableSkill(releaseID)) return;
			Fix3 movePos = releaseData.QueryFix3("MovePos");
			Action<Fix3, bool> action = releaseData.Query("MoveAction") as Action<Fix3, bool>;
			bool isBack = skillData.Config.SkillSubType == SkillSubType.Move_Back; //是否需要返回
			Fix64 speed = Fix64.zero;
			Fix64 passtime = Fix64.zero;
			int forward = skillData.Forward;
			Fix64 skillTime = skillData.LastTime;
			Fix3 startPos = movePos;
			Fix3 chgPos = Fix3.zero;
			if (skillData.Area > 0) //立绘
			{
				chgPos = Fix3.New(forward * skillData.Area, Fix64.zero);
				// The config's MoveSpeed takes priority here: area 6 at speed 3 takes 2, whatever
				// LastTime is.
				if (skillData.Config.MoveSpeed > 0)
				{
					speed = skillData.Config.MoveSpeed;
					skillTime = skillData.Area / speed;
				}
				else if (skillTime > 0)
				{
					speed = skillData.Area / skillTime;
				}
				else
				{
					chgPos = Fix3.zero;
				}
			}
			Fix64 lastTime = skillTime * (isBack ? 2 : 1);
			bool checkRange = unit != null; //目标对象
			Fix64 leftLimit = Fix64.zero;
			Fix64 rightLimit = Fix64.zero;
			if (checkRange)
			{
				leftLimit = unit.LeftLimit;
				rightLimit = unit.RightLimit;
			}
			bool backMove = isBack;
			while (true)
			{
				if (battleField.UnAvailableSkill(releaseID)) break; //战场释放数据获取
				Fix64 passInterval = 0.2f;
				if (passInterval == Fix64.zero)
				{
					await battleField.FrameTimer.WaitAsync(1);
					continue; // 防止死循环
				}
				passtime += passInterval;
				if (backMove && passtime >= skillTime) //移动状态到了
				{
					passtime = skillTime;
				}
				releaseData.Set("LastMovePos", movePos);
				Fix64 curX; //上一次的位置
				if (chgPos.x != Fix64.zero) //立绘移动
				{
					Fix64 percent = passtime / skillTime;
					if (isBack && !backMove)
					{
						percent -= 1; //折返后完成50%的路程
					}
					percent = Fix64.Min(Fix64.one, percent);
					curX = startPos.x + chgPos.x * percent;
					if (checkRange)
					{
						if (forward < 0 && curX < leftLimit || forward > 0 && curX > rightLimit)
						{
							curX = Fix64.Clamp(curX, leftLimit, rightLimit);
							if (backMove)
							{
								passtime = skillTime;
							}
							else
							{
								passtime = lastTime;
							}
						}
					}
					Fix64 chgX = curX - movePos.x;
					movePos.x = curX;
				}
				else
				{
					// Without an area, speed is recomputed on each step as MoveSpeed + passtime *
					// AMoveSpeed rather than accumulated.
					speed = skillData.Config.MoveSpeed + (passtime * skillData.Config.AMoveSpeed); //一个移动之前的测试
					Fix64 chgX = speed * passInterval * forward;
					curX = movePos.x + chgX;
					movePos.x = curX;
				}
				releaseData.Set("MovePos", movePos);
				if (unit != null)
				{
					unit.RefreshBefore(movePos);
				}
				bool isBackPoint = backMove && passtime >= skillTime;
				if (isBackPoint)
				{
					backMove = false;
					releaseData.SetBoolean("MoveBack", true); //是否已经折返
					if (unit != null)
					{
						unit.SetFlipX(!unit.FlipX);
					}
					forward = -forward; //往回怼移动
					// The return leg starts from startPos plus the full outward vector.
					startPos += chgPos; //以当前位置为起点
					chgPos = Fix3.New(forward * skillData.Area, Fix64.zero);
					backAction?.Invoke();
				}
				action?.Invoke(movePos, isBackPoint);
				bool ret = await battleField.FrameTimer.WaitAsync(1);
				if (!ret) break;
				if (Fix64.Abs(curX) > 30) break; // 出界了就停止
				if (lastTime > 0 && passtime >= lastTime)
				{
					break; //到达时限
				}
			}
			if (!battleField.UnAvailableSkill(releaseID))
			{
				if (skillData.Config.SkillSubType == SkillSubType.Move_Stay)
				{
					releaseData.Set("LastMovePos", movePos);
					await battleField.FrameTimer.WaitAsync(skillData.Config.SummonTime.MicroSec());
				}
			}
			if (!battleField.UnAvailableSkill(releaseID))
			{
				skillData.ReleaseRelativSkill(releaseID, movePos);
				skillData.ReleaseRelativSkill2(releaseID, movePos);
			}
			releaseData.SetBoolean("MoveDown", true);
		}

		// 计算从哪发射 和目标（有可能是没有子弹的目标计算）
		public Fix3 GetShootStart(DData releaseData)
		{
			// The shot starts at the caster's position plus MagicPos. ShootStartOffset from the
			// release is added when present; otherwise the Offset array entry for the current
			// attack is used, or the unit's ArrowOffset when the skill has no Offset array.
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			Fix3 startPos = skillData.Position + skillData.MagicPos;
			//临时补正
			if (releaseData.ContainsKey("ShootStartOffset"))
			{
				startPos += releaseData.QueryFix3("ShootStartOffset");
			}
			else
			{
				Fix64[] offsets = skillData.Other.QueryFix64Array("Offset");
				if (offsets != null)
				{
					// Offset holds one x, y, z triple per attack. Index n, from InvokeIndex or
					// else AtkIndex, reads elements 3n-3 to 3n-1, and x is flipped by facing:
					// index 2 reads elements 3, 4 and 5. Without a full triple nothing is added.
					int atkIndex = releaseData.QueryInt("InvokeIndex");
					if (atkIndex == 0) atkIndex = releaseData.QueryInt("AtkIndex");
					if (atkIndex > 0 && offsets.Length >= atkIndex * 3)
					{
						atkIndex = (atkIndex - 1)  * 3;
						startPos += Fix3.New(offsets[atkIndex] * skillData.Forward, offsets[atkIndex + 1], offsets[atkIndex + 2]);
					}
				}
				else
				{
					startPos += skillData.Unit.UnitData.ArrowOffset;
				}
			}
			return startPos;
		}

		// 子弹发射结束点计算
		public Fix3 GetShootEnd(DData releaseData, SubUnit target, Fix3 startPos)
		{
			// Without a target the shot ends at x 0 on the land skill line for this battle type.
			// With a target it ends at the target's hit position, led ahead at 0.8 of the target's
			// move speed when the target is running.
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			Fix3 endPos;
			if (target == null)
			{
				endPos = Fix3.zero;
				endPos.y = GlobalConstant.LandSkillY + SingleComponent<MapComponent>.Instance.GetBattleHeight((int)skillData.BattleType) + SingleComponent<MapComponent>.Instance.GetSkillYOffset(skillData.BattleType);
			}
			else //有些技能没有目标
			{
				//目标速度射击
				Fix3 movePos = target.HitedPos;
				if (target.UnitState == UnitState.Run)
				{
					Fix64 speed = target.MoveComponent?.MoveSpeed ?? Fix64.zero;
					int forward = skillData.Forward;
					movePos = ArrowPathUtil.LockDesWithState(forward, skillData.Config.ShootSpeed, 
						speed * 0.8f, startPos, movePos);
				}
				endPos = movePos;
			}
			return endPos;
		}

		// 直接获取子弹的发射时间
		public Fix64 Shoot(DData releaseData, SubUnit target, out Fix3 endPos, int control = 0)
		{
			// Computes both end points and returns the flight time, with endPos passed out for the
			// bullet.
			Fix3 startPos = this.GetShootStart(releaseData);
			endPos = this.GetShootEnd(releaseData, target, startPos);
			return this.Shoot(releaseData, startPos, endPos, control);
		}

		/// <summary>
		/// Flight time from the config's ShootType and ShootSpeed, where TempSpeed in the release
		/// overrides the speed. Fall shots start at the end point plus MagicPos. The time is
		/// rounded to whole 0.2 steps plus one step: 0.5 gives (2 + 1) * 0.2 = 0.6, and an exact
		/// 0.4 also gives 0.6.
		/// </summary>
		public Fix64 Shoot(DData releaseData, Fix3 startPos, Fix3 endPos, int control = 0)
		{
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			BaseBattleField battleField = skillData.BattleField;
			//计算子弹的发射时间 发射方式在技能配置表
			MoveType type = (MoveType)skillData.Config.ShootType;
			Fix64 shootTime = Fix64.zero;
			Fix64 changeSpeed = releaseData.QueryFix64("TempSpeed");
			if(changeSpeed == Fix64.zero)  //技能联动子弹发射速度改变
			{
				changeSpeed = skillData.Config.ShootSpeed;
			}
			//塔靓子弹下降的起点和终点位置应该是相同的
			if (type == MoveType.Fall)
			{
				startPos = endPos + skillData.MagicPos;
			}
			shootTime = BulletFactory.GetShootTime(type, startPos, endPos, changeSpeed);
			//技能准备时间至少要大于额一帧
			shootTime = (Fix64)(((shootTime / 0.2f).int_value + 1) * 0.2f);
			return shootTime;
		}

		//召唤物动作
		delegate void ExecuteSummonAnim(SkillData skillData, SubUnit unit, Action action);

		/// <summary>
		/// Looks up a method named key on SkillHelper using CommonUtil.MethodFlag once, caches it
		/// as a bound delegate or as null, and invokes it with the summon arguments. A key without
		/// a method logs an error on every call. A method with a different signature makes
		/// CreateDelegate throw. The delegate runs while the cache lock is held.
		/// </summary>
		public void InvokeSummonAnim(string key, SkillData skillData, SubUnit unit, Action action)
		{
			lock (m_MethodDict)
			{
				if (!m_MethodDict.ContainsKey(key))
				{
					string methodKey = key;
					MethodInfo info = m_Type.GetMethod(methodKey, CommonUtil.MethodFlag);
					if (null != info)
					{
						Delegate handler = Delegate.CreateDelegate(typeof(ExecuteSummonAnim), this, info);
						m_MethodDict[key] = handler;
					}
					else
					{
						m_MethodDict[key] = null;
					}
				}
				if (m_MethodDict[key] == null)
				{
					Log.Error($"SkillHelper 召唤物动画 [{key}]没有实现");
					return;
				}
				(m_MethodDict[key] as ExecuteSummonAnim).Invoke(skillData, unit, action);
			}
		}

		/// <summary>
		/// Plays the unit's stored Motion_Idle animation and activates at once.
		/// </summary>
		public void Summon_None(SkillData skillData, SubUnit unit, Action action)
		{
			string idleAnime = unit.UnitData.BattleData.QueryString("Motion_Idle");
			unit.SpineBone.Play(idleAnime);
			action?.Invoke();
		}

		/// <summary>
		/// Plays Appear once, then Idle, then runs the activation action.
		/// </summary>
		public void Summon_Appear(SkillData skillData, SubUnit unit, Action action)
		{
			unit.SpineBone.Play("Appear", 1f, () =>
			{
				unit.SpineBone?.Play("Idle");
				action?.Invoke();
			});
		}

		/// <summary>
		/// While the caster is available, moves the summon 1.2 along its facing from the skill's x
		/// before playing Appear.
		/// </summary>
		public void Summon_BSJZ(SkillData skillData, SubUnit unit, Action action)
		{
			Fix3 pos = unit.Position;
			if (skillData.UnitAvailable)
			{
				pos.x = skillData.Position.x + (unit.Forward * 1.2f);
				unit.Position = pos;
				unit.RefreshPos();
			}
			unit.SpineBone.Play("Appear", 1f, () =>
			{
				unit.SpineBone?.Play("Idle");
				action?.Invoke();
			});
		}

		/// <summary>
		/// While the caster is available, sets x to the skill's x times the summon's facing times
		/// 1.5 before playing Appear.
		/// </summary>
		public void Summon_YCY(SkillData skillData, SubUnit unit, Action action)
		{
			Fix3 pos = unit.Position;
			if (skillData.UnitAvailable)
			{
				pos.x = skillData.Position.x * unit.Forward * 1.5f;
				unit.Position = pos;
				unit.RefreshPos();
			}
			unit.SpineBone.Play("Appear", 1f, () =>
			{
				unit.SpineBone?.Play("Idle");
				action?.Invoke();
			});
		}

		/// <summary>
		/// Runs the activation action at once, with no animation.
		/// </summary>
		public void Summon_Scale(SkillData skillData, SubUnit unit, Action action)
		{
			action?.Invoke();
		}

		/// <summary>
		/// Copies a skill config into a fresh DData that can be edited before AfterCreate builds a
		/// config and a skill from it.
		/// </summary>
		DData PreCreate(int skillId)
		{
			UnitSkillConfig config = UnitSkillConfigCategory.Instance.GetSkill(skillId);
			DData newDb = new DData();
			config.CopyDB(newDb);
			return newDb;
		}

		SkillData AfterCreate(SubUnit unit, DData newDb)
		{
			UnitSkillConfig temp = UnitSkillConfigCategory.Instance.Create(newDb);
			return unit.SkillComponent.AddSkillData(temp);
		}

		/// <summary>
		/// Adds a one-off variant of skillId to unit: action may edit the copied config data before
		/// the new config and skill are created.
		/// </summary>
		public SkillData AddNewSkill(SubUnit unit, int skillId, Action<DData> action)
		{
			DData newDb = this.PreCreate(skillId);
			action?.Invoke(newDb);
			return this.AfterCreate(unit, newDb);
		}


		/// <summary>
		/// Variant that only overrides Value in the copied data.
		/// </summary>
		public SkillData AddNewSkillValue(SubUnit unit, int skillId, Fix64 value)
		{
			DData newDb = this.PreCreate(skillId);
			newDb.SetFix64("Value", value);
			return this.AfterCreate(unit, newDb);
		}

		/// <summary>
		/// Variant that only overrides OtherValue in the copied data.
		/// </summary>
		public SkillData AddNewSkillOtherValue(SubUnit unit, int skillId, Fix64 value)
		{
			DData newDb = this.PreCreate(skillId);
			newDb.SetFix64("OtherValue", value);
			return this.AfterCreate(unit, newDb);
		}

		private void InitMethod()
		{
			m_Type = typeof(SkillHelper);
			m_MethodDict = new Dictionary<string, Delegate>();
		}

		/// <summary>
		/// The delegate cache is cleared and dropped when the component is disposed.
		/// </summary>
		protected override void OnDisposed()
		{
			base.OnDisposed();
			m_MethodDict?.Clear();
			m_MethodDict = null;
		}

		#endregion
	}
}
