/*
 * Behaviour-tree action that asks its runtime tree to stop. If traversal tasks or child waits are
 * still pending, it instead flags AutoDispose and completes the stored ReleaseTask. It returns
 * Progress in every case except a stop.
 */
using System;
using ETModel;
using NPBehave;
using Action = NPBehave.Action;

namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("结束行为树")]
	public class NPEndTree : NPImpactData
	{
		public override Func<bool, Action.Result> GetFunc2ToBeDone()
		{
			Func2 = OnFunc2;
			return Func2;
		}

		private Action.Result OnFunc2(bool isStop)
		{
			if (isStop)
			{
				return Action.Result.Failed;
			}

			//有等待的就不销毁
			if (RuntimeTree.DData.QueryInt("TraverseTaskCount") > 0)
			{
				//设置自己销毁
				AutoDispose();
				return Action.Result.Progress;
			}
			
			if (RuntimeTree.DData.QueryInt("ChildWaitCount") > 0)
			{
				//设置自己销毁
				AutoDispose();
				return Action.Result.Progress;
			}

			RuntimeTree.RequestStop();
			
			return Action.Result.Progress;
		}

		private void AutoDispose()
		{
			// ReleaseTask is removed before SetResult, so a repeated call cannot complete it
			// twice.
			if (RuntimeTree.DData.ContainsKey("ReleaseTask"))
			{
				var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
				runtimeTree.DData.SetBoolean("AutoDispose", true);
				var task = RuntimeTree.DData.Query<ETTask>("ReleaseTask");
				RuntimeTree.DData.Remove("ReleaseTask");
				task?.SetResult();
			}
		}
	}
}
