/*
 * Moves a living target into or out of the ground through a UnitGroundComponent on its logic
 * entity. The component is added only when entering. Entering awaits EnterGround directly, or,
 * when IsMove is set, runs EnterGroundEx as a detached coroutine and waits on a task it completes
 * through a callback.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	/// <summary>
	/// 遁地
	/// </summary>
	[System.Serializable]
	[NodeMenuLabel("3_特殊/遁地")]
	public class NPEnterGround : NPImpactData
	{
		[CustomLabel("是否离开")]
		public bool IsOut;
		[CustomLabel("是否移动")]
		public bool IsMove;
		[CustomLabel("是否释放者")]
		public bool IsSelf;

		protected override void OnInit()
		{
			IsSelfTarget = IsSelf;
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (UnAvailable)
			{
				return false;
			}
			if (target == null)
				return true;

			if (target.IsDie) return true;
			UnitGroundComponent unitGround = target.Logic.GetComponent<UnitGroundComponent>();
			// Leaving never creates the component; ExitGround runs only on one already present.
			if (unitGround == null && !IsOut)
			{
				unitGround = target.Logic.AddComponent<UnitGroundComponent>();
			}
			if (IsOut)
			{
				unitGround?.ExitGround();
			}
			else
			{
				if (IsMove)
				{
					// The node resumes when EnterGroundEx invokes SetResult, not when its
					// coroutine ends.
					ETTask task = ETTask.Create(false);
					unitGround.EnterGroundEx(task.SetResult).Coroutine();
					await task;
				}
				else
				{
					await unitGround.EnterGround();
				}
			}
			return true;
		}
	}
}
