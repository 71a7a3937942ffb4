/*
 * Makes a pseudo-random success roll. It draws rProp from either the display stream or the fight
 * stream, chosen by IsDisplay, and succeeds when rProp is below Prop plus an optional bonus read
 * from a unit's battle data under PropKey. When PropLimit is positive, successes are counted in
 * CondTriggerUpper on the release tree, and once that count reaches PropLimit the node fails.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	// 概率条件
	[Serializable]
	[NodeMenuLabel("概率")]
	public class NPCondProp : NPBaseCondition
	{
		[CustomLabel("概率")]
		public float Prop;
		[CustomLabel("触发概率最多目标")]
		public float PropLimit;
		[CustomLabel("是否目标属性")]
		public bool IsTargetAttr;
		[CustomLabel("额外概率Key")]
		public string PropKey;
		[CustomLabel("额外转化比例/")]
		public float KeyTimes;
		[CustomLabel("额外比例*")]
		public float KeyPercent;
		[CustomLabel("是否表现使用")]
		public bool IsDisplay;

		protected override bool GetShowSelf { get => false; }
		protected override bool GetShowOpt { get => false; }
		public override bool IsArray => true;

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			//伪随机概率
			var random = this.IsDisplay ? battleField.BattleInfo.DisplayRandom : battleField.BattleInfo.FightRandom;
			// The roll is drawn before the limit check, so the chosen random stream advances even
			// when the limit makes the node return early.
			var rProp = random.Next(Fix64.hundred, 10000);

			var rTree = battleField.SkillRelease.Get(releaseID);
			var skillData = rTree.Query<SkillData>("SkillData");

			var maximum = this.PropLimit > 0 ? rTree.QueryInt("CondTriggerUpper") : 0;
			if (this.PropLimit > 0 && maximum >= this.PropLimit)
			{
				return false;
			}

			Fix64 prop = this.Prop;
			Fix64 keyAttr = Fix64.zero;
			if (!string.IsNullOrEmpty(this.PropKey))
			{
				// The bonus is read from the first target when IsTargetAttr is set, otherwise from
				// the tree's own unit; a missing unit or key gives zero.
				var unit = this.IsTargetAttr ? GetFirstTarget(battleField, targets) : this.RuntimeTree.SubUnit;
				keyAttr = unit?.BattleData?.QueryFix64(this.PropKey) ?? Fix64.zero;
				// A positive KeyTimes turns the stored value into whole steps, and KeyPercent then
				// scales them. For example, 250 with KeyTimes 100 gives 2, and KeyPercent 5 then
				// adds 10 to prop.
				keyAttr = this.KeyTimes > 0 ? Fix64.Floor(keyAttr / this.KeyTimes).int_value : keyAttr;
				if (this.KeyPercent > 0)
				{
					keyAttr *= this.KeyPercent;
				}
				prop += keyAttr;
			}

			var isSuccess = rProp < prop;
			// The incremented count is written back only on a success that is subject to the
			// limit, so failed rolls don't use it up.
			maximum++;
			if (isSuccess && this.PropLimit > 0)
			{
				rTree.SetInt("CondTriggerUpper", maximum);
			}

			return isSuccess;
		}
	}
}
