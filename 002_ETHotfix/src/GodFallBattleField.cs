/*
 * Marks a player-team battle as a real PvP God Fall fight with tactics setting closed and a
 * 180-unit battle time.
 */
using ETModel;
namespace ETHotfix
{
	public class GodFallBattleField : PlayerBattleField
	{
		#region 属性
		public override BattleType BattleType
		{
			get => BattleType.GodFall;
		}

		public override TeamType TeamType
		{
			get => (TeamType)101;
		}
	
		public override bool CloseTacticsSet
		{
			get => true;
		}
		
		public override bool IsRealPvp { get => true; }
		#endregion
		protected override void OnEnterBattle()
		{
			base.OnEnterBattle();
			BattleTime = 180;
		}

	}
}
