/*
 * Runs a player-team battle for a Glory Journey stage, where difficulty, stage number and a sneak
 * flag arrive either as saved data (FillData) or as an int array (OnConfig). When the sneak flag
 * is set, entering the battle lowers the enemy camp's increase rate. On a loss, the enemy team
 * cache is saved to the log before the base class ends the battle.
 */
using ETModel;

namespace ETHotfix
{
	public class GloryJourneyBattleField : PlayerBattleField
	{
		#region 属性
		public override BattleType BattleType
		{
			get => BattleType.GloryJourney;
		}

		public override TeamType TeamType
		{
			get => (TeamType)1;
		}

		public override bool BeforeBattleResult
		{
			get => true;
		}

		public override bool PreJumpBeforeFight
		{
			get => true;
		}

		public override bool CloseTacticsSet
		{
			get => true;
		}

		public override bool CantExit { get => true; }

		public int GJ_Diff { get; private set; }

		public int GJ_No { get; private set; }

		public bool GJ_IsSneak { get; private set; }
		public static string[] MapItems = new string[]
		{
			"20", "1", "11", "Abyss",
		};
		#endregion
		protected override void OnAwake()
		{
			base.OnAwake();
		}
		
		protected override void OnEnterBattle()
		{
			// Stage values are written to the log before the base setup runs.
			FillLogDb.SetInt("diff", GJ_Diff);
			FillLogDb.SetInt("no", GJ_No);
			FillLogDb.SetBoolean("isSneak", GJ_IsSneak);
			base.OnEnterBattle();
			RefreshSneak();
			BattleTime = 180;
		}

		public override void OverBattle()
		{
			// Only a lost battle records the enemy team cache at the end.
			if(!IsWin)
				FillLogDb.SetData("eteamcacheEnd", GetTeamCache(true));
			base.OverBattle();
		}

		private void RefreshSneak()
		{
			if (!GJ_IsSneak)
			{
				return;
			}
			// The enemy camp's IncreaseRate base is set to 100 minus the sneak weakening. For
			// example, a weakening of 20 leaves the enemy at 80.
			var val = Fix64.hundred - CommonConfig.GloryJourney_SneakWeak;
			RefreshCampBasePlus(BattleCamp.Enemy, val, (long)UnitProperty.IncreaseRate);
		}

		public override void FillData(DData data)
		{
			base.FillData(data);
			GJ_Diff = data.QueryInt("diff", 0);
			GJ_No = data.QueryInt("no", 0);
			GJ_IsSneak = data.QueryBoolean("isSneak");
		}
		
		protected override void OnConfig(object args)
		{
			if (args != null)
			{
				// Expects at least three values: difficulty, stage number, and a sneak flag where
				// any value above 0 means true.
				var configs = (int[]) args;
				GJ_Diff = configs[0];
				GJ_No = configs[1];
				GJ_IsSneak = configs[2] > 0;
			}
		}
	}
}
