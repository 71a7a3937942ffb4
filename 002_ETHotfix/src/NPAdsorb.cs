/*
 * Pulls a living target that has a move component toward the position stored in the tree's data.
 * With a positive Distance it pulls by distance, and unless IsCross is set it caps that distance
 * at the target's current magnitude2 gap. In that mode a positive Time turns into a speed,
 * otherwise Speed is used. A Distance of 0 or less hands Time and Speed to the time-based pull
 * instead.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	[System.Serializable]
	[NodeMenuLabel("4_效果/吸附")]
	public class NPAdsorb : NPImpactData
	{
		[CustomLabel("距离")]
		public float Distance = 1;
		[CustomLabel("时间")]
		public float Time;
		[CustomLabel("速度")]
		public float Speed = 3;

		[CustomLabel("是否超越吸引位")]
		[Conditional("GetIsDist", BoolTest.ShowIfTrue)]
		public bool IsCross;

		public bool GetIsDist => Distance > 0;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null || target.IsDie || target.MoveComponent == null) return true;
			ETRuntimeTree cache = OwnerRuntimeTree as ETRuntimeTree;
			var position = cache.DData.QueryFix3(DataTags.Position);
			var sourceId = cache.SubUnit.Id;

			if (GetIsDist)
			{
				var dist = (Fix64)Distance;
				if (!IsCross)
				{
					var targetDist = (position - target.Position).magnitude2;
					if (dist > targetDist) dist = targetDist;
				}
				var speed = (Fix64)Speed;
				if (Time > 0)
					speed = dist / Time;
				target.MoveComponent.PlayAdsorbByDist(dist, speed, position, sourceId);
			}
			else
            {
				target.MoveComponent.PlayAdsorb(Time, Speed, position, sourceId);
			}
			return true;
		}
	}
}
