/*
 * Lets a node pass at most once per Time seconds. The last pass time is kept under Key, or under
 * the owner unit id when Key is empty. It is stored on the target's team data when IsAll is set,
 * otherwise on the target's battle data. A Time of zero or less is logged as a config error and
 * always fails.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
	// 每隔一段时间
	[Serializable]
	[NodeMenuLabel("触发间隔")]
	public class NPCondInterval : NPBaseCondition
	{
		[CustomLabel("属性名")]
		public string Key;
		[CustomLabel("时间")]
		public float Time;
		[CustomLabel("是否全局")]
		public bool IsAll;
		[CustomLabel("初始不可用")]
		public bool IsNoStart;
		[CustomLabel("是否记录")]
		public bool IsRecord;

		protected override bool GetShowOpt { get => false; }

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target?.BattleData == null || target.IsDie || this.RuntimeTree == null)
			{
				return false;
			}

			var key = Key;
			if (string.IsNullOrEmpty(key))
			{
				key = this.RuntimeTree.OwnerUnitId;
			}

			if (Time <= 0)
			{
				Log.Error($"技能 {this.RuntimeTree.OwnerUnitId} 存在错误的 NPCondInterval 配置");
				return false;
			}

			var exist = false;
			Fix64 rVal;
			if (IsAll)
			{
				exist = target.TeamData?.OtherData?.ContainsKey(key) ?? false;
				rVal = exist ? target.TeamData.OtherData.QueryFix64(key) : Fix64.zero;
			}
			else
			{
				exist = target.BattleData.ExistKey(key);
				rVal = exist ? target.BattleData.QueryFix64(key) : Fix64.zero;
			}
			var val = battleField.FrameTimer.FixedTime;
			// The node passes on first use unless IsNoStart is set, or once the elapsed time
			// reaches Time. For example, a record of 3, a current time of 8 and Time 5 give 8 - 3
			// = 5 >= 5, so it passes. With IsNoStart and no record, rVal is zero, so it first
			// passes once FixedTime reaches Time.
			if ((!exist && !IsNoStart) || val - rVal >= Time)
			{
				// The timestamp is only refreshed when IsRecord is set; without it, the interval
				// keeps counting from the earlier record.
				if (IsRecord)
				{
					if (IsAll)
					{
						target.TeamData?.OtherData?.SetFix64(key, val);
					}
					else
					{
						target.BattleData.SetOther(key, val);
					}
				}
				return true;
			}
			
			return false;
		}
	}
}
