/*
 * Puts a living target that is not in an Explore battle into stealth. It adds a
 * UnitStealthComponent to the target's logic entity if one is absent, then awaits EnterStealth.
 */
namespace ETHotfix
{
	using ETModel;
	using NPBehave;

	/// <summary>
	/// 释放者潜行
	/// </summary>
	[System.Serializable]
	[NodeMenuLabel("3_特殊/潜行")]
	public class NPStealth : NPImpactData
	{
		[CustomLabel("是否释放者")]
		public bool IsSelf;

		protected override void OnInit()
		{
			IsSelfTarget = IsSelf;
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			// Only this exit returns false; the other early exits return true.
			if (UnAvailable)
			{
				return false;
			}
			if (target == null)
				return true;


			if (target.IsDie) return true;
			if (target.BattleType == BattleType.Explore)
				return true;

			UnitStealthComponent unitStealth = target.Logic.GetComponent<UnitStealthComponent>();
			if (unitStealth == null)
			{
				unitStealth = target.Logic.AddComponent<UnitStealthComponent>();
			}

			await unitStealth.EnterStealth();
			return true;
		}
	}
}
