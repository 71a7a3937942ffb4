/*
 * Puts a living target that is not in an Explore battle into, or out of, the behind state through
 * a UnitBehindComponent on its logic entity. Entering adds the component when it is absent and
 * passes CheckNum. Leaving acts only on a component that already exists.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	/// <summary>
	/// 释放者的幕后
	/// </summary>
	[System.Serializable]
	[NodeMenuLabel("3_特殊/幕后")]
	public class NPBehind : NPImpactData
	{
		[CustomLabel("数量|默认1")]
		public int CheckNum;
		[CustomLabel("是否离开")]
		public bool IsExit;
		[CustomLabel("是否释放者")]
		public bool IsSelf;

		protected override void OnInit()
		{
			IsSelfTarget = IsSelf;
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
            // Only this exit returns false; every other early exit returns true.
            if (UnAvailable)
            {
				return false;
			}
			if (target == null)
				return true;

			if (target.IsDie) return true;
			if (target.BattleType == BattleType.Explore) return true;
			UnitBehindComponent behindComponent = target.Logic.GetComponent<UnitBehindComponent>();
			if (IsExit)
			{
				behindComponent?.ExitBehind();
			}
			else
			{
				if (behindComponent == null)
				{
					behindComponent = target.Logic.AddComponent<UnitBehindComponent>();
				}
				behindComponent.EnterBehind(CheckNum);
			}


			return true;
		}
	}
}
