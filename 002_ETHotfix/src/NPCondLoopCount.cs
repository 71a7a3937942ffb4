/*
 * Acts as a loop counter that allows Count plus ExtLoopCount passes and publishes the current
 * iteration as LoopCount. With IsAsync, it raises TraverseTaskCount on the first call and lowers
 * it when the loop ends. OnStop sets m_Count back to zero so the next run starts a new loop.
 */
using ETModel;
using NPBehave;
using System;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("循环次数")]
	public class NPCondLoopCount : NPBaseCondition
	{
		[CustomLabel("次数")]
		public int Count;
		[CustomLabel("是否异步")]
		public bool IsAsync;

		private int m_Count;

		protected override bool GetShowSelf { get => false; }
		protected override bool GetShowOpt { get => false; }
		public override bool IsArray => true;

		protected override void OnStop()
		{
			base.OnStop();
			m_Count = 0;
		}

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			this.ResetOnNewTree();

			var mainData = this.RuntimeTree.DData;
			if (IsAsync && m_Count == 0)
			{
				mainData.AddInt("TraverseTaskCount", 1);
			}

			var count = this.Count + mainData.QueryInt("ExtLoopCount");
			// Post-increment compares the old count. For example, with Count 2 and ExtLoopCount 0,
			// calls one and two pass (0 < 2, 1 < 2) and call three fails (2 < 2 is false).
			// LoopCount then holds 1, 2 and 3.
			var condVal = m_Count++ < count;
			mainData.SetInt("LoopCount", m_Count);

			if (IsAsync && condVal == false)
			{
				mainData.AddInt("TraverseTaskCount", -1);
			}

			return condVal;
		}
	}
}
