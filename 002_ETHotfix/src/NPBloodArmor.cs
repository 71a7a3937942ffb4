/*
 * Grants a shield buff to a target, built from this release's healing and from a chosen attribute,
 * each taken as a percentage. Execute reads the release and skill data and sums the shield in
 * GetShieldValue. If GetLimitValue returns a cap, it trims the new amount so that the shield
 * already held under the same buff id plus the new amount stays within that cap. It then writes
 * the merged total into any live buff and re-adds the buff through BuffHelper. GetAttrValue reads
 * attribute types below 50 through GetLong and all others through GetDouble.
 */
namespace ETHotfix
{
	using System;
	using System.Collections.Generic;
	using ETModel;
	using NPBehave;

	/// <summary>
	/// 血铠 降血后解析，改为降血前置
	/// </summary>
	[System.Serializable]
	[NodeMenuLabel("4_效果/血铠")]
	public class NPBloodArmor : NPImpactData
	{
		[CustomLabel("是否施法者")]
		public bool IsSelf;
		[CustomLabel("唯一ID")]
		public long BuffId;
		[CustomLabel("持续时间")]
		public float LastTime;
		[Popup("GetLimitUnitAttribute", true)]
		[CustomLabel("总上限属性")]
		public int LimitAttrType;
		[Conditional("GetShowLimitAttr", BoolTest.ShowIfTrue)]
		[CustomLabel("总上限比例%")]
		public float LimitAttrPercent;
		[Popup(new int[] { (int)TargetType.Victim, (int)TargetType.Releaser },
			new string[] { "血铠目标", "技能释放者" })]
		[Conditional("GetShowLimitAttr", BoolTest.ShowIfTrue)]
		[CustomLabel("总上限来源")]
		public int LimitAttrTargetType = (int)TargetType.Victim;

		[CustomLabel("是否原始治疗")]
		public bool IsOriginCure;   //原始
		[CustomLabel("治疗转血铠比例%")]
		public float CurePercent;
		[Popup("GetUnitAttribute", true)]
		[CustomLabel("属性类型")]
		public int AttrType;
		[Popup(new int[] { (int)TargetType.Victim, (int)TargetType.Releaser },
			new string[] { "血铠目标", "技能释放者" })]
		[Conditional("GetShowAttrPercent", BoolTest.ShowIfTrue)]
		[CustomLabel("属性来源")]
		public int AttrTargetType = (int)TargetType.Victim;
		[Conditional("GetShowAttrPercent", BoolTest.ShowIfTrue)]
		[CustomLabel("属性转血铠比例%")]
		public float AttrPercent;
		[CustomLabel("特效名称")]
		public string Effect;

		public PopupValues<int> GetLimitUnitAttribute { get { return BehaviourHelper.GetUnitAttribute; } }
		public bool GetShowLimitAttr => LimitAttrType > 0;

		public PopupValues<int> GetUnitAttribute { get { return BehaviourHelper.GetUnitAttribute; } }
		public bool GetShowAttrPercent => AttrType > 0;


		protected override void OnInit()
		{
			IsSelfTarget = IsSelf;
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			// A target without a Shield container is skipped with true, even before UnAvailable is
			// checked.
			if (target == null || target.IsDie || target.UnitData?.Shield == null) return true;
			if (UnAvailable)
			{
				return false;
			}
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData = releaseData.Query<SkillData>(DataTags.SkillData);
			if (skillData?.Unit == null) return true;

			//本次技能施放治疗+比例属性
			var shield = GetShieldValue(releaseData, skillData, target);
			if (shield <= 0) return true;

			// A BuffId of 0 falls back to the skill owner's id, so repeated casts of one skill
			// share one shield entry.
			var buffId = BuffId > 0 ? BuffId : skillData.Unit.Id;  //已存在buff
			var merge = target.UnitData.Shield.GetShield(buffId);
			//上限
			var limit = GetLimitValue(skillData, target);
			// Example: limit 1000, held 700, new 500 gives 300; held 1000 or more gives 0 and the
			// node exits below.
			if (limit > 0)
				shield = Math.Min(shield, Math.Max(0, limit - merge));   //此次是最终目标值

			if (shield <= 0) return true;  //如果满了，不应该刷新持续时间

			var exist = target.BuffComponent?.GetBuff(buffId);
			// A live buff shows the merged total before the new buff is added.
			if (exist != null && !exist.IsDisposed)
				exist.LastIntValue = merge + shield;   //数值合并（为了不销毁金色，保证可见性，以及持续的绿字）

			var buffData = SingleComponent<BuffHelper>.Instance.GetShield();
			buffData.Id = buffId;
			buffData.Value = shield;
			buffData.LastTime = LastTime;
			buffData.Effect = Effect;
			buffData.EffectPlace = (int)EffectPlace.Hitpoint;

			//Buff合并，先删除后新增
			SingleComponent<BuffHelper>.Instance.AddBuff(buffData, target, skillData.Unit);
			return true;
		}

		private int GetShieldValue(DData releaseData, SkillData skillData, SubUnit target)
		{
			Fix64 shield = 0;

			//治疗量
			if (CurePercent > 0)
			{
				// Missing release data or a missing tag counts as 0 healing.
				var cure = releaseData?.QueryFix64(IsOriginCure ? DataTags.OriginCure : DataTags.CauseSkillDamage) ?? 0;
				// Example: 400 healing at CurePercent 25 adds 100.
				shield += cure * (CurePercent / Fix64.hundred);
			}

			//属性值 目前只开放公式中已有的转换为盾的属性，不包括能力值
			if (AttrType > 0 && AttrPercent > 0)
			{
				// The source is the target for Victim and the skill's owner for any other value.
				var sourceUnit = AttrTargetType == (int)TargetType.Victim ? target : skillData.Unit;
				if (sourceUnit?.UnitData != null)
				{
					var attrValue = GetAttrValue(sourceUnit.UnitData, AttrType);
					shield += attrValue * (AttrPercent / Fix64.hundred);
				}
			}

			// Negative sums are clamped to 0, and int_value drops the fraction.
			return Math.Max(0, shield.int_value);
		}

		private int GetLimitValue(SkillData skillData, SubUnit target)
		{
			// A return of 0 tells Execute that no cap applies.
			if (LimitAttrType <= 0 || LimitAttrPercent <= 0)
				return 0;

			var sourceUnit = LimitAttrTargetType == (int)TargetType.Victim ? target : skillData.Unit;
			if (sourceUnit?.UnitData == null)
				return 0;

			var attrValue = GetAttrValue(sourceUnit.UnitData, LimitAttrType);
			// Example: an attribute of 5000 at 20 percent gives a cap of 1000.
			attrValue *= LimitAttrPercent / Fix64.hundred;
			return Math.Max(0, attrValue.int_value);
		}

		private Fix64 GetAttrValue(UnitData unitData, int attrType)
		{
			var attr = (UnitAttribute)attrType;
			if (attrType < 50)
				return Fix64.New((int)unitData.GetLong(attr));
			else
				return unitData.GetDouble(attr);
		}

		/// <summary>
		/// Reports Effect as the only model this node uses.
		/// </summary>
		public override List<string> GetAllModels()
		{
			var list = new List<string>();
			list.Add(Effect);
			return list;
		}
	}
}
