/*
 * Holds the buff effect handlers. Invoke looks up a private method whose name matches the
 * BuffType, turns it into a delegate once, caches it in m_MethodDict, and calls it with the buff
 * and an isAdd flag. Handlers that return bool act as trigger checks. The others change HP,
 * shields, attributes, or child buffs through the unit's BattleData, the round data and the battle
 * field. Several handlers chain into one another: ContinuousBuff feeds AccumulateCountBuff, which
 * fires SelfBuff or EnemyBuff, and MatchTargetSelfBuff reuses SelfBuff after retargeting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
	public partial class BuffHelper : SingleComponent<BuffHelper>
	{
		/// <summary> 魂链化险 </summary>
		private void Damge_SoulLink17035(BuffData buffData, bool isAdd)
		{
			if (buffData.Unit == null || buffData.FromUnit == null || buffData.TargetUnit == null)
			{
				return;
			}
			// Builds the key "LinkBuff_{caster id}_{CustomId}" in the caster side's round data.
			// The list of linked unit ids and the "AccuValue" heal total are both stored under
			// this key.
			int linkId = buffData.Other.QueryInt("CustomId");
			bool isEnemy = buffData.FromUnit.IsEnemy;
			DData roundData = buffData.BattleField.BattleInfo.GetData(isEnemy);
			System.Text.StringBuilder stringBuilder = StringHelper.GetStringBuilder();
			stringBuilder.Append("LinkBuff_");
			stringBuilder.Append(buffData.FromUnit.Id);
			stringBuilder.Append("_");
			stringBuilder.Append(linkId);
			string verifyKey = stringBuilder.ToString();

			// On removal with a positive Value, the damage shared so far is paid back once as
			// healing and the key is dropped. For example, Value 50 with 400 accumulated heals
			// 200.
			if (!isAdd)
			{
				if (buffData.Value > 0)
				{
					//回血
					var key = SimpleString.GetString(verifyKey, "AccuValue");
					int accDamage = roundData.QueryInt(key);
					if (accDamage > 0)
					{
						roundData.Remove(key);
						int heal = (buffData.Value / Fix64.hundred * accDamage).int_value;
						buffData.Unit.LifeComponent?.DoCure(heal, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
					}
				}
				return;
			}

			// Type 50 and the range 500–9999998 leave the damage untouched. Types above 9999999
			// are treated as skill release ids, and a skill flagged IgnoreLink in its config or
			// release data opts out.
			long realDamageType = buffData.Unit.BattleData.QueryLong("RealDamageType");
			switch (realDamageType)
			{
				//常规伤害不受影响
				case 50L:
				{
					return;
				}
				//治疗不受影响
				case >= 500L and < 9999999L:
				{
					return;
				}
			}
			var realDamage = buffData.Unit.BattleData.QueryFix64("RealDamage");
			if (realDamage <= Fix64.zero)
			{
				return;
			}
			if (realDamageType > 9999999L)
			{
				if (!buffData.BattleField.UnAvailableSkill(realDamageType))
				{
					var skillRelease = buffData.BattleField.SkillRelease.Get(realDamageType);
					SkillData skillData = skillRelease.Query<SkillData>("SkillData");
					if(skillData == null || skillData.Other.QueryBoolean("IgnoreLink") || skillData.GetReleaseData().QueryBoolean("IgnoreLink"))
					{
						return;
					}
				}
			}

			// Sharing needs at least two linked ids.
			var ids = roundData.QueryLongList(verifyKey, false);
			if (ids == null || ids.Count <= 1)
			{
				return;
			}

			// Walks the list backwards, counting living linked units and finding the one with the
			// lowest HP. Because the comparison is strict, on a tie the unit nearest the end of
			// the list wins.
			long lowestHpUnitId = 0;
			long lowestHp = int.MaxValue;
			int linkCount = 0;
			for (int i = ids.Count - 1; i >= 0 ; i--)
			{
				long id = ids[i];
				SubUnit unit = buffData.BattleField.GetUnit(id, false);
				if (unit == null || unit.IsDie)
				{
					continue;
				}
				if (lowestHp > unit.Hp)
				{
					lowestHp = unit.Hp;
					lowestHpUnitId = id;
				}
				linkCount++;
			}

			//自身
			if (lowestHpUnitId > 0)
			{
				linkCount--;
			}
			if (linkCount <= 1)
			{
				return;
			}

			// Example: 900 damage and 4 living links give 3 shares after the lowest-HP unit is
			// excluded, so each share is 300.
			var ajustDamage = (realDamage / linkCount).int_value;
			var battleField = buffData.BattleField;
			var fromUnitId = buffData.TargetUnit.Id;
			var selfId = buffData.Unit.Id;
			if (buffData.Value > 0)
			{
				//回血
				var key = SimpleString.GetString(verifyKey, "AccuValue");
				roundData.AddInt(key, ajustDamage);
			}

			// The holder's own incoming damage is replaced by one share, or by zero if the holder
			// is the lowest-HP unit.
			buffData.Unit.BattleData.SetOther("RealDamage", selfId == lowestHpUnitId ? Fix64.zero : Fix64.New(ajustDamage));
			// Every other living linked unit takes the share as direct damage of type 101. The
			// lowest-HP unit and the holder are skipped.
			for (int i = ids.Count - 1; i >= 0 ; i--)
			{
				long id = ids[i];
				if (id == lowestHpUnitId || id <= 0 || id == selfId)
				{
					continue;
				}
				SubUnit unit = battleField.GetUnit(id, false);
				if (unit == null || unit.IsDie)
				{
					continue;
				}
				int hp = unit.Damage(ajustDamage, false, fromUnitId, 101L, 0, buffData);
			}
		}

		/// <summary> 获取触发。null则取Unit </summary>
		private BuffData GetFromBuff(BuffData buffData)
		{
			// Resolves the buff that caused the current trigger. It prefers the BuffData object
			// stored as "CheckBuff". Otherwise it looks up "FromBuffId" in the BuffComponent of
			// the unit returned by GetTarget.
			if (buffData.Unit?.UnitData == null)
			{
				return null;
			}
			BuffData fromBuff = buffData.Unit.UnitData.BattleData.Query<BuffData>("CheckBuff");
			if (fromBuff != null)
			{
				return fromBuff;
			}
			long otherBuffId = buffData.Unit.UnitData.BattleData.QueryLong("FromBuffId");
			if (otherBuffId > 0)
			{
				var fromUnit = GetTarget(buffData);
				if (fromUnit?.BuffComponent != null)
				{
					BuffData otherBuff = fromUnit.BuffComponent.GetBuff(otherBuffId);
					return otherBuff;
				}
			}
			return null;
		}

		private bool Check_YiChang(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return false;
			}
			// Passes only on add, and only when the triggering buff is flagged IsYiChang.
			BuffData fromBuff = GetFromBuff(buffData);
			if (fromBuff == null || !fromBuff.IsYiChang)
			{
				return false;
			}

			return true;
		}

		private bool Check_BuffType(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return false;
			}
			BuffData fromBuff = GetFromBuff(buffData);
			if (fromBuff?.Config == null)
			{
				return false;
			}
			// A CustomCheckBuffType of zero or less accepts any triggering buff. A value of 12,
			// for example, accepts only a buff whose config BuffType is 12.
			int customCheckBuffType = buffData.Other.QueryInt("CustomCheckBuffType");
			return customCheckBuffType <= 0 || (int)fromBuff.Config.BuffType == customCheckBuffType;
		}

		private bool Check_RanBao(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return false;
			}
			BuffData fromBuff = GetFromBuff(buffData);
			if (fromBuff?.Config == null)
			{
				return false;
			}

			// Only a LastFire buff can set this off. A positive CustomCheckBuffType also requires
			// the holder to already carry that buff type.
			if (fromBuff.Config.BuffType != BuffType.LastFire)
			{
				return false;
			}
			int customCheckBuffType = buffData.Other.QueryInt("CustomCheckBuffType");
			if (customCheckBuffType > 0)
			{
				if (buffData.Unit?.BuffComponent == null)
				{
					return false;
				}
				if (!buffData.Unit.BuffComponent.ExistBuffEx(customCheckBuffType))
				{
					return false;
				}
			}
			return true;
		}

		private void BeforeAdd_AgainstBuff(BuffData buffData, bool isAdd)
		{
			if (buffData.Unit?.UnitData == null || buffData.TargetUnit == null || !isAdd)
			{
				return;
			}
			BuffData fromBuff = GetFromBuff(buffData);
			if (fromBuff == null)
			{
				return;
			}
			// Each pass counts against AllMaxCount, so once the limit is reached nothing more
			// happens.
			if (!CheckAllMaxCount(buffData))
			{
				return;
			}
			if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
			{
				Log.Info($"抵消Buff {fromBuff.Config.BuffType}");
			}
			// Clears the stored "CheckBuff" reference from the holder's battle data, which the log
			// labels as offsetting that buff.
			buffData.Unit.BattleData.RemoveOther("CheckBuff");
		}

		private void Buff_LastTimeUp(BuffData buffData, bool isAdd)
		{
			if (!isAdd || buffData.Unit?.UnitData == null)
			{
				return;
			}

			// Adjusts the duration the pending buff will get. With IsValue it adds Value directly.
			// Otherwise it scales by 1 + Value/100, so 10 with Value 20 becomes 12. The result is
			// written back to the same key.
			Fix64 cur = buffData.Unit.UnitData.BattleData.QueryFix64("BuffLastTime");
			Fix64 result = cur;
			if (buffData.IsValue)
			{
				result += buffData.Value;
				if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
				{
					Log.Info($"触发Buff持续时间增加 {cur} + {buffData.Value} = {result}");
				}
			}
			else
			{
				Fix64 change = 1 + (buffData.Value / Fix64.hundred);
				result *= change;
				if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
				{
					Log.Info($"触发Buff持续时间增加 {cur} * {change} = {result}");
				}
			}

			buffData.Unit.UnitData.BattleData.SetOther("BuffLastTime", result);
		}

		private void AfterActive_RanBao(BuffData buffData, bool isAdd)
		{
			if (!isAdd || buffData.Unit == null || buffData.FromUnit == null)
			{
				return;
			}
			if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
			{
				Log.Info("------触发燃爆");
			}

			int customCheckBuffType = buffData.Other.QueryInt("CustomCheckBuffType");
			// Deals Value as type-50 damage from FromUnit to the holder.
			int damage = buffData.Unit.Damage(buffData.Value.int_value, false, buffData.FromUnit.Id, 50L, 0, buffData);
			if (customCheckBuffType <= 0)
			{
				return;
			}
			// Then releases one reference of the CustomCheckBuffType buff and disposes it when
			// none remain, which uses up one stack.
			BuffData checkBuff = buffData.Unit?.BuffComponent?.GetBuff(customCheckBuffType);
			if (checkBuff?.RefCounter != null)
			{
				checkBuff.RefCounter.Release();
				if (checkBuff.RefCounter.RefCount <= 0)
				{
					checkBuff.Dispose();
				}
			}
		}

		private void Skill_3101803(BuffData buffData, bool isAdd)
		{
			if (buffData.FromUnit == null)
			{
				return;
			}
			string key = "Skill_3101803";
			// Counts live instances on FromUnit: each add raises the count, each removal lowers
			// it, and it never drops below zero.
			int count = buffData.FromUnit.BattleData.QueryInt(key);
			int newCount = count + (isAdd ? 1 : -1);
			if (newCount < 0)
			{
				newCount = 0;
			}
			buffData.FromUnit.BattleData.SetOther(key, newCount);

			// Example: Value 5 with 3 instances gives 15. That is capped at DamagePercent, say 12,
			// and then becomes 0.12.
			Fix64 baseValue = buffData.Value * newCount;
			if (baseValue > buffData.DamagePercent)
			{
				baseValue = buffData.DamagePercent;
			}
			baseValue /= Fix64.hundred;

			// Writes the bonus to an attribute group keyed by this skill's config id. It refreshes
			// only when the value changed.
			long innerKey = AttrType.BuildKey(AttrType.SrcType.Skill, buffData.Config.Id);
			var group = buffData.FromUnit.UnitData.Groups.GetGroup(innerKey);
			Fix64 oldValue = group?.GetPValue("AtkPercent")?.Value ?? Fix64.zero;
			if (oldValue != baseValue)
			{
				buffData.FromUnit.UnitData.Groups.Refresh(innerKey, group =>
				{
					group.SetAttr("AtkPercent", baseValue);
				});
				if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
				{
					Log.Info("蜘蛛强化 : " + baseValue);
				}
			}
		}

		public bool CheckNeedBuff(BuffData buffData, SubUnit target)
		{
			bool checkResult = true;
			// A TargetNeedBuffType of zero or less always passes. A positive value needs the
			// target to carry that buff, and a target without a BuffComponent fails.
			int targetNeedBuffType = buffData.Other.QueryInt("TargetNeedBuffType");
			if (targetNeedBuffType > 0)
			{
				if (target?.BuffComponent == null)
				{
					return false;
				}
				checkResult = target.BuffComponent.ExistBuffEx(targetNeedBuffType);
			}
			return checkResult;
		}

		public int CheckDamage(BuffData buffData, SubUnit target, int damage)
		{
			// Returns 0 for non-positive damage or missing buff, target, UnitData or
			// LifeComponent. Otherwise it returns the damage, possibly reduced.
			if (damage <= 0 || buffData == null || target?.UnitData == null || target.LifeComponent == null)
			{
				return 0;
			}

			// DamageLimit is a percent of the source's BaseAttack. For example, 150 with
			// BaseAttack 200 caps the hit at 300. If the source has no UnitData, there is no cap.
			Fix64 damageLimit = buffData.Other.QueryFix64("DamageLimit");
			if (damageLimit > Fix64.zero)
			{
				if (buffData.FromUnit?.UnitData != null)
				{
					damageLimit = damageLimit / Fix64.hundred * buffData.FromUnit.UnitData.BaseAttack;
					if (damage > (int)damageLimit)
					{
						damage = damageLimit.int_value;
					}
				}
			}

			//不会致死
			bool customNoDead = buffData.Other.QueryBoolean("NoDead");
			if (customNoDead)
			{
				// NoDead keeps the target at 1 HP by capping damage at current HP plus remaining
				// shield minus one. HP 50 with shield 20 allows at most 69.
				int maxDamage = target.LifeComponent.CurHp + target.UnitData.Shield.TotalRemainShield - 1;
				damage = Math.Min(maxDamage, damage);
			}
			return damage;
		}

		#region 执行函数
		private Delegate GetDelegate(string method)
		{
			Delegate func = null;
			// The delegate type is chosen by return type: bool gives CheckExecuteBuff, ETVoid
			// gives AsyncExecuteBuff, anything else gives ExecuteBuff. A signature that does not
			// fit makes CreateDelegate throw, which is logged, and null is returned.
			MethodInfo methodInfo = GetType().GetMethod(method, CommonUtil.MethodFlag);
			if (methodInfo != null)
			{
				try
				{
					if (methodInfo.ReturnType == typeof(bool))
					{
						func = Delegate.CreateDelegate(typeof(CheckExecuteBuff), this, methodInfo);
					}
					else if (methodInfo.ReturnType != typeof(ETVoid))
					{
						func = Delegate.CreateDelegate(typeof(ExecuteBuff), this, methodInfo);
					}
					else
					{
						func = Delegate.CreateDelegate(typeof(AsyncExecuteBuff), this, methodInfo);
					}
				}
				catch (Exception ex)
				{
					Log.Error($"Buff[{method}]Register Error: \n{ex}");
				}
			}
			return func;
		}
		public bool Invoke(BuffType buffType, BuffData buffData, bool isAdd)
		{
			int buffTypeInt = (int)buffType;
			Delegate del;
			// A null result is cached too, so a BuffType with no matching method is looked up by
			// reflection only once.
			lock (m_MethodDict)
			{
				if (!m_MethodDict.TryGetValue(buffTypeInt, out del))
				{
					string method = buffType.ToString();
					del = GetDelegate(method);
					m_MethodDict[buffTypeInt] = del;
				}
			}

			// Returns false only when no handler exists. A handler that throws is logged, and the
			// call still returns true.
			if (del == null)
			{
				return false;
			}
			try
			{
				//锁sd计算错误
				if (buffType == BuffType.SoulDef || buffType == BuffType.ChargerShield)
				{
					// SoulDef and ChargerShield run while holding the dictionary lock. This keeps
					// them from running alongside each other or alongside cache lookups.
					lock (m_MethodDict)
					{
						BuffHelper.InvokeDelegate(del, buffData, isAdd);
					}
				}
				else
				{
					BuffHelper.InvokeDelegate(del, buffData, isAdd);
				}
			}
			catch (Exception ex)
			{
				Log.Error($"BuffHelper-[{buffType}] 执行错误:\n{ex}");
			}
			return true;
		}

		private static void InvokeDelegate(Delegate delegateFunc, BuffData buffData, bool isAdd)
		{
			// Only ExecuteBuff and AsyncExecuteBuff are run. Any other delegate, including
			// CheckExecuteBuff, reaches the throw, which Invoke catches and logs. Async handlers
			// start as a coroutine and are not awaited.
			switch (delegateFunc)
			{
				case ExecuteBuff syncDelegate:
					syncDelegate(buffData, isAdd);
					break;
				case AsyncExecuteBuff asyncDelegate:
					asyncDelegate(buffData, isAdd).Coroutine();
					break;
				default:
					throw new Exception("Delegate is null.");
			}
		}
		#endregion

		//数量限制
		public bool CheckAllMaxCount(BuffData buffData)
		{
			// The counter is kept per unit under the buff Id turned into a string, and each
			// passing call adds one. With AllMaxCount 2 the third call returns false. Zero, or a
			// null buff, means no limit.
			int allMaxCount = buffData?.Other.QueryInt("AllMaxCount") ?? 0;
			if (allMaxCount > 0)
			{
				string key = BattleValueComponent.Instance.Long2Str(buffData.Id);
				int count = buffData.Unit.BattleData.QueryInt(key);
				if (count >= allMaxCount)
				{
					return false;
				}
				buffData.Unit.BattleData.AddOther(key, 1);
			}
			return true;
		}

		//sp1
		private void EnemyBuff(BuffData buffData, bool isAdd)
		{
			if (!isAdd || buffData.SonBuffData == null)
			{
				return;
			}

			// A failed buff requirement sets TriggerTime to 0 and stops.
			if (!CheckNeedBuff(buffData, buffData.TargetUnit))
			{
				buffData.TriggerTime = 0;
				return;
			}
			LongArray targets = null;
			Fix3 center = GlobalConstant.DefaultFix3;
			// Picks targets in one of three ways. With Area set, it takes enemy units from the
			// holder's skill site, centred on TargetUnit when present. Without Area, it takes
			// TargetUnit alone. On BeAttacked with no target, it takes the enemy target site,
			// centred on the first unit that resolves.
			if (buffData.Area > 0)
			{
				targets = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.EnemyCamp, buffData.Unit.UnitData.SkillSite, buffData.Unit);
				if (targets.Length > 0 && buffData.TargetUnit != null)
				{
					center = buffData.TargetUnit.Position;
				}
			}
			else if (buffData.TargetUnit != null)
			{
				center = buffData.TargetUnit.Position;
				targets = LongArray.Create(1);
				targets.Add(buffData.TargetUnit.Id);
			}
			else if (buffData.TriggerType == MethodTriggerType.BeAttacked)
			{
				targets = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.EnemyCamp, SkillSite.Target, buffData.Unit);
				if (targets != null && targets.Length > 0)
				{
					for (int i = 0; i < targets.Length; i++)
					{
						SubUnit targetUnit = buffData.BattleField.GetUnit(targets[i], true);
						if (targetUnit != null)
						{
							center = targetUnit.Position;
							break;
						}
					}
				}
			}

			if (targets == null)
			{
				return;
			}

			int buffTimes = 0;
			// The child buff's source is GetTarget's unit, falling back to the holder.
			SubUnit fromUnit = GetTarget(buffData) ?? buffData.Unit;

			bool containDead = buffData.Other.QueryBoolean("ContainDead");
			for (int i = 0; i < targets.Length; i++)
			{
				SubUnit target = buffData.BattleField.GetUnit(targets[i], true);
				if (target == null || (!containDead && target.IsDie))
				{
					continue;
				}
				// With Area set, only targets whose Distance2 from the centre is within Area
				// receive the child buff. The sound plays if any add succeeded.
				bool checkResult = buffData.Area <= 0 || Fix3.Distance2(target.Position, center) <= buffData.Area;
				if (checkResult)
				{
					buffTimes += AddBuff(buffData.SonBuffData, target, fromUnit, containDead);
				}
			}

			if (buffTimes > 0)
			{
				buffData.PlayAudio();
			}
			// The pooled id array is disposed on every path that gets here.
			targets.Dispose();
			targets = null;
		}

		//sp2
		private async ETVoid Electrical(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return;
			}
			long fromUnitId = buffData.FromUnit.Id;
			int count = buffData.Other.QueryInt("Num");
			Fix64 area = buffData.Other.QueryFix64("Area");
			// Example: Attack 1000 with DamagePercent 50 gives 500 for the first hop.
			Fix64 damageFix64 = buffData.FromUnit.UnitData.Attack * buffData.DamagePercent / 100f;
			int damage = damageFix64.int_value;
			bool isFirst = true;

			SubUnit startUnit = buffData.Unit;
			SubUnit fromUnit = buffData.FromUnit;
			Fix3 startPos = startUnit.CenterPos;

			// Each round takes the first eligible fight-info unit within Area of the current chain
			// point. The original holder, unselectable units, and guards whose team has a battle
			// bottom are skipped.
			while (!fromUnit.IsDie)
			{
				int lastCount = count;

				List<long> fightInfos = buffData.BattleField.FightComponent.GetFightInfos(fromUnitId);
				for (int i = 0; i < fightInfos.Count; i++)
				{
					long id = fightInfos[i];
					SubUnit target = buffData.BattleField.GetUnit(id, true);
					if (target == null || target.CantSelected || target == startUnit)
					{
						continue;
					}
					if (target.IsGuard
					&& target.TeamData.ExistBattleBottom())
					{
						continue;
					}

					Fix3 distancePos = target.Position - startPos;
					if (distancePos.magnitude2 > area)
					{
						continue;
					}
					
					//伤害播放特效
					int tempDamage = damage;
					// Damage is delayed by ChainLightningTime. tempDamage fixes the amount at the
					// moment the hit is scheduled.
					fromUnit.BattleField.FrameTimer.Delay(((Fix64)GlobalConstant.ChainLightningTime).MicroSec(), () =>
					{
						if (target != null && !target.IsDie)
						{
							target.Damage(tempDamage, false, fromUnit.Id, 50L, 0, buffData);
						}
					});

					// After the first hop the damage is scaled once by Value percent. With Value
					// 60, 500 becomes 300 for every later hop.
					if (isFirst)
					{
						isFirst = false;
						damageFix64 = damage * buffData.Value / 100;
						damage = damageFix64.int_value;
					}
					startPos = target.HitedPos;
					count--;
					break;
				}

				fromUnit.BattleField.FightComponent.ReleaseFightInfos(fromUnitId);
				// The chain stops when the hop count runs out or a round finds no target. A failed
				// wait returns early and skips removing the buff.
				if (count <= 0 || lastCount == count)
				{
					break;
				}
				bool success = await fromUnit.BattleField.FrameTimer.WaitAsync(((Fix64)GlobalConstant.ChainLightningTime / 2).MicroSec());
				if (!success)
				{
					return;
				}
			}
			buffData.Unit.BuffComponent.RemoveBuff(buffData.Id);
		}

		//sp3
		private void Barb(BuffData buffData, bool isAdd)
		{
			if (isAdd && buffData.Unit != null && !buffData.Unit.IsDie && buffData.Damage > 0)
			{
				// Reflects back onto the holder the smaller of DamagePercent of its Hp and the
				// received Damage. Hp 2000 at 10 gives 200, against Damage 350, so 200.
				buffData.Unit.Damage((int)Math.Min(buffData.Unit.UnitData.Hp * buffData.DamagePercent.flt_value / 100f, buffData.Damage), false, buffData.TargetUnit.Id, 50L, 0, buffData);
			}
		}

		//sp4
		private void Hold(BuffData buffData, bool isAdd)
		{
			if (!isAdd || buffData.Unit.LifeComponent == null)
			{
				return;
			}
			var nowHpPercent = buffData.Unit.HpPercent;
			// Counts how many Value-percent steps of HP are lost. HpPercent 0.55 with Value 15
			// gives 0.45 / 0.15 = 3.
			int count = ((1 - nowHpPercent) / (buffData.Value / 100)).int_value;
			int addValue = count - buffData.LastIntValue;
			// LastIntValue keeps the highest step count applied, so the update runs only when it
			// grows.
			if (addValue <= 0)
			{
				return;
			}
			buffData.LastIntValue = count;
			// Allies at the Comp site get the total bonus for all steps, not just the new ones,
			// under this buff's own type.
			var add = buffData.DamagePercent / 100 * count;
			int refreshBuffType = (int)buffData.Config.BuffType;
			var fangbaos = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.RealCamp, SkillSite.Comp, buffData.Unit);
			for (int i = 0; i < fangbaos.Length; i++)
			{
				SubUnit fangbao = buffData.BattleField.GetUnit(fangbaos[i], true);
				if (fangbao == null || fangbao.IsDie)
				{
					continue;
				}
				fangbao.BattleUnitData.UpdateBuff(refreshBuffType, add, true, false);
			}
			fangbaos.Dispose();
			fangbaos = null;
		}

		//EoWSP2
		private void SoulRecover(BuffData buffData, bool isAdd)
		{
			// Heals Value percent of UnitData.Hp, but only when the target is within Area of the
			// holder.
			if (!isAdd || buffData.TargetUnit == null || Fix3.Distance2(buffData.TargetUnit.Position, buffData.Unit.Position) > buffData.Area)
			{
				return;
			}
			int heal = (int)(buffData.Unit.UnitData.Hp * buffData.Value.flt_value / 100f);
			if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
			{
				Log.Info("吞噬治愈 : " + heal);
			}
			buffData.Unit.LifeComponent.DoCure(heal, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
		}

		//EoWSP3
		private void SoulDevoured(BuffData buffData, bool isAdd)
		{
			if (!isAdd || buffData.TargetUnit == null || Fix3.Distance2(buffData.TargetUnit.Position, buffData.Unit.Position) > buffData.Area)
			{
				return;
			}
			// Each trigger in range raises the stack. The third trigger with Value 2 pushes 0.06
			// to the Comp allies under this BuffType.
			buffData.LastIntValue++;
			Fix64 heal = buffData.LastIntValue / 100f * buffData.Value;
			if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
			{
				Log.Info("灵魂吞噬 : " + heal);
			}
			var fangbaos = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.Unit.UnitData.RealCamp, SkillSite.Comp, buffData.Unit);
			for (int i = 0; i < fangbaos.Length; i++)
			{
				SubUnit fangbao = buffData.BattleField.GetUnit(fangbaos[i], true);
				if (fangbao == null || fangbao.IsDie)
				{
					continue;
				}
				fangbao.BattleUnitData.UpdateBuff((int)buffData.Config.BuffType, heal, true, false);
			}
			fangbaos.Dispose();
			fangbaos = null;
		}

		//EoWSP5
		private void SoulDef(BuffData buffData, bool isAdd)
		{
			if (!isAdd || buffData.TargetUnit == null || Fix3.Distance2(buffData.TargetUnit.Position, buffData.Unit.Position) > buffData.Area)
			{
				return;
			}
			// Every 10 references count as one step. The shield covers only the new steps:
			// RefCount 35 against LastIntValue 1 gives 2 steps of Value percent of Hp.
			int curValue = buffData.RefCounter.RefCount / 10;
			if (buffData.LastIntValue == curValue)
			{
				return;
			}
			int shieldValue = (int)((curValue - buffData.LastIntValue) * buffData.Value.flt_value / 100f *  buffData.Unit.UnitData.Hp);
			buffData.LastIntValue = curValue;

			if (Define.IsEditorMode && GlobalConstant.PrintBattleLog && buffData.BattleField.EnableLog)
			{
				Log.Info("灵体护甲 : " + shieldValue);
			}
			SubUnit target = buffData.Unit;
			if (target != null && !target.IsDie)
			{
				// The shield buff takes this config's Id and is given to the holder by the holder.
				BuffData shield = GetShield();
				shield.Id = buffData.Config.Id;
				shield.Value = Fix64.New(shieldValue);
				AddBuff(shield, target, buffData.Unit);
			}
		}

		//SSP1
		private void HitBackClose(BuffData buffData, bool isAdd)
		{
			// Knocks back only living, close-range targets that do not resist knockback. The sound
			// plays only if the knockback started.
			if (!isAdd || buffData.TargetUnit == null || buffData.TargetUnit.IsDie
			|| !buffData.TargetUnit.UnitData.IsClose || buffData.TargetUnit.UnitData.ResistHitBack)
			{
				return;
			}
			UnitMoveComponent targetMove = buffData.TargetUnit.MoveComponent;
			if (targetMove != null && targetMove.PlayHitBack(buffData.FromUnit?.Id ?? 0))
			{
				buffData.PlayAudio();
			}
		}

		//CSsp1
		private void CureLostHpSelf(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return;
			}
			var target = buffData.Unit.LifeComponent;
			if (target == null)
			{
				return;
			}
			Fix64 add = buffData.Value;
			// A Cant_CureLost value is added as a percent. Value 10 plus 0.05 gives 15, so at
			// MaxHp 1000 and 60% HP the heal is 400 × 0.15 = 60.
			Fix64 buffValue = buffData.Unit.UnitData.GetBuffValue((int)BuffType.Cant_CureLost);
			if (buffValue > 0)
			{
				add += buffValue * 100;
			}
			var heal = ((1 - target.HpPercent) * target.MaxHp * add / 100f).int_value;
			target.DoCure(heal, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
		}

		//CSsp2
		private void CureLostHpHero(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return;
			}
			var battleUnit = buffData.BattleField.BattleUnit;
			// Heals each hero on the caster's camp by the same missing-HP formula. The
			// Cant_CureLost bonus is read from the holder, not from each hero.
			LongArray targets = battleUnit.GetUnitBySkillSite(buffData.FromUnit.UnitData.RealCamp, SkillSite.Hero, buffData.FromUnit);
			for (int j = 0; j < targets.Length; j++)
			{
				SubUnit target = buffData.BattleField.GetUnit(targets[j], true);
				if (target == null || !target.RefData.IsHero)
				{
					continue;
				}
				var targetLife = target.LifeComponent;
				if (targetLife == null)
				{
					continue;
				}
				Fix64 add = buffData.Value;
				Fix64 buffValue = buffData.Unit.UnitData.GetBuffValue((int)BuffType.Cant_CureLost);
				if (buffValue > 0)
				{
					add += buffValue * 100;
				}
				var heal = ((1 - targetLife.HpPercent) * targetLife.MaxHp * add / 100f).int_value;
				targetLife.DoCure(heal, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
			}
			targets.Dispose();
		}

		//CureDamage
		private void CureDamage(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return;
			}
			// A positive config Attr heals the caster, otherwise the holder. The heal is Value
			// percent of the damage, so 800 at Value 25 heals 200.
			bool isCaster = buffData.Config.Attr > 0;
			SubUnit target = isCaster ? buffData.FromUnit : buffData.Unit;
			var life = target?.LifeComponent;
			if (life == null)
			{
				return;
			}

			var heal = (buffData.Damage * buffData.Value / Fix64.hundred).int_value;
			life.DoCure(heal, buffData.FromUnit, "None", false, buffData.GetSkillKind(), -1, buffData);
			if (GlobalConstant.PrintBattleLog)
			{
				buffData.BattleField.BattleInfo.AddLog($"{UnitHelper.Instance.GetUnitFullName(isCaster ? buffData.FromUnit.UnitId : buffData.Unit.UnitId)} 回血: {buffData.Damage} * {(buffData.Value / Fix64.hundred).Format()} = {heal}", target.IsEnemy);
			}
		}

		private void SelfBuff(BuffData buffData, bool isAdd)
		{
			// Needs a child buff and a parent UnitBuffComponent.
			if (!isAdd || buffData.SonBuffData == null || buffData.GetParent<UnitBuffComponent>() == null)
			{
				return;
			}

			if (!CheckNeedBuff(buffData, buffData.TargetUnit))
			{
				buffData.TriggerTime = 0;
				return;
			}
			LongArray targets = null;
			// With Area and a target, candidates come from the target's enemy camp and skill site.
			// Otherwise only the holder is a candidate.
			if (buffData.Area > 0 && buffData.TargetUnit != null)
			{
				targets = buffData.BattleField.BattleUnit.GetUnitBySkillSite(buffData.TargetUnit.UnitData.EnemyCamp, buffData.TargetUnit.UnitData.SkillSite, buffData.TargetUnit);
			}
			else
			{
				targets = LongArray.Create(1);
				targets.Add(buffData.Unit.Id);
			}

			if (targets == null)
			{
				return;
			}
			SubUnit fromUnit = GetTarget(buffData) ?? buffData.TargetUnit;

			int buffTimes = 0;
			// On a Dead trigger the dead holder may still receive the child buff. Other dead units
			// are skipped.
			bool isCurTriggerDead = buffData.TriggerType == MethodTriggerType.Dead;
			bool autoBuffId = buffData.Other.QueryBoolean("AutoBuffId");
			bool useDamage = buffData.Other.QueryBoolean("UseDamage");
			// AutoBuffId gives the child a fresh id from the battle's generator on each call.
			// UseDamage sets the child's Value to DamagePercent of the damage received.
			if (autoBuffId)
			{
				buffData.SonBuffData.Id = buffData.BattleField.IDGenerater.Get();
			}

			if (useDamage)
			{
				buffData.SonBuffData.Value = (buffData.Damage * buffData.DamagePercent) / Fix64.hundred;
			}

			for (int i = 0; i < targets.Length; i++)
			{
				SubUnit target = buffData.BattleField.GetUnit(targets[i], true);
				if (target == null || (target.IsDie && (target != buffData.Unit || !isCurTriggerDead)))
				{
					continue;
				}

				// Range here is measured from the holder's position, not from the target.
				bool checkResult = buffData.Area <= 0 || Fix3.Distance2(target.Position, buffData.Unit.Position) <= buffData.Area;
				if (checkResult)
				{
					buffTimes += AddBuff(buffData.SonBuffData, target, fromUnit ?? target, isCurTriggerDead);
				}
			}
			if (buffTimes > 0)
			{
				buffData.PlayAudio();
			}
			targets.Dispose();
			targets = null;
		}

		private void MatchTargetSelfBuff(BuffData buffData, bool isAdd)
		{
			if (!isAdd || buffData.TargetUnit == null)
			{
				return;
			}
			// Runs only when GetTarget resolves to the current TargetUnit.
			SubUnit newTarget = GetTarget(buffData);
			if (newTarget != buffData.TargetUnit)
			{
				return;
			}
			// LastIntValue counts uses against LowHpLine. With a limit of 2, the buff disposes
			// itself after its second run.
			Fix64 lowHpLine = buffData.Other.QueryFix64("LowHpLine");
			if (buffData.LastIntValue >= lowHpLine)
			{
				return;
			}
			// Swaps TargetUnit to FromUnit before calling SelfBuff, so the area search and source
			// unit follow the caster.
			buffData.TargetUnit = buffData.FromUnit;
			SelfBuff(buffData, isAdd);
			buffData.LastIntValue++;
			if (buffData.LastIntValue >= lowHpLine)
			{
				buffData.Dispose();
			}
		}

		//积累数量
		private void AccumulateCountBuff(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return;
			}
			// A count of zero or less is a config error and is logged.
			int count = buffData.Other.QueryFix64("AccumulateCount").int_value;
			if (count <= 0)
			{
				Log.Error($"[{buffData.Config.Id}-{buffData.Config.BuffType}]Buff配置累积数量错误");
				return;
			}
			// A positive LastIntValue marks that the previous trigger fired with ExceptTrigger.
			// This trigger then only resets the counter and is swallowed.
			if (buffData.LastIntValue > 0)
			{
				buffData.LastIntValue = 0;
				buffData.RefCounter.Reset(0);
				return;
			}
			if (GlobalConstant.PrintBattleLog)
			{
				string log = string.Empty;
				if (buffData.Config.BuffType == BuffType.ContinuousBuff && buffData.TargetUnit != null)
				{
					log = $"连续攻击{UnitHelper.Instance.GetUnitFullName(buffData.TargetUnit.UnitId)},";
				}

				buffData.BattleField.BattleInfo.AddLog($"{log}累积{count}次触发 {UnitHelper.Instance.GetUnitFullName(buffData.Unit.UnitId)} : {buffData.RefCounter.RefCount}", buffData.Unit.IsEnemy);
			}
			// Fires when the references reach the count; with a count of 3, the third trigger
			// fires. ExceptTrigger sets the marker and releases one reference, otherwise the
			// counter resets to zero.
			if (buffData.RefCounter.RefCount >= count)
			{
				if (buffData.Other.QueryBoolean("ExceptTrigger"))
				{
					buffData.LastIntValue = 1;
					buffData.RefCounter.Release();
				}
				else
				{
					buffData.RefCounter.Reset(0);
				}
				
				// Config Attr 0 applies the child buff through SelfBuff, any other value through
				// EnemyBuff.
				if (buffData.Config.Attr == 0)
				{
					SelfBuff(buffData, isAdd);
				}
				else
				{
					EnemyBuff(buffData, isAdd);
				}
			}
		}

		//连续攻击
		private void ContinuousBuff(BuffData buffData, bool isAdd)
		{
			if (!isAdd)
			{
				return;
			}
			if (buffData.TargetUnit == null)
			{
				return;
			}
			// Switching to a different target restarts the counter at 1 and records the new id.
			// Only consecutive hits on the same unit build toward the count.
			if (buffData.LastLongValue != buffData.TargetUnit.Id)
			{
				buffData.RefCounter.Reset(1);
				buffData.LastLongValue = buffData.TargetUnit.Id;
			}
			AccumulateCountBuff(buffData, isAdd);
		}
	}
}
