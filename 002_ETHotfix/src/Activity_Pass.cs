/*
 * Extends the promotion handler for a pass. On each step, the pass resets either when it resets
 * automatically after every VIP reward is claimed, or once its reset time has arrived. In the
 * second case, unclaimed finished rewards are sent first through DoExpiredBonus. BuildExtraBonus
 * adds Bux compensation based on the role's PassDiamond profit rate. DoExtraBonus ignores a null
 * bonus before calling the base.
 */
using ETModel;

namespace ETHotfix
{
	public class Activity_Pass : Activity_Promotio
	{
		protected override void OnStep(Role role, Activity activity)
		{
			int currDayStart = DateMgr.Game.GetDayStartTime();
			// DoExpiredBonus is skipped here because it would find nothing left: it passes over
			// every VIP-claimed reward.
			if (activity.IsAutoResetWhenFinish() && activity.IsAllVipBonused())
			{
				activity.Reset(currDayStart);
				return;
			}
			long resetTime = activity.GetResetTime();
			// A reset time of 0 or less means no scheduled reset.
			if (resetTime > 0 && resetTime <= currDayStart)
			{
				DoExpiredBonus(role, activity);
				activity.Reset(currDayStart);
			}
		}

		protected override void DoExtraBonus(Role role, Activity activity, BonusInfos bonusInfo)
		{
			if (bonusInfo == null)
			{
				return;
			}

			base.DoExtraBonus(role, activity, bonusInfo);
		}

		protected override BonusInfos BuildExtraBonus(Role role, Activity activity, ActivityConfig config, BonusInfos bonus = null, bool msg = false)
		{
			int rate = role.GetProfitInt("PassDiamond");
			if (rate > 0)
			{
				var infos = config.GetVipBonusInfos();
				int count = 0;
				// The rate is added once for each Bux entry in the VIP bonus list: a rate of 5
				// with two Bux entries gives 10.
				foreach (BonusInfo info in infos)
				{
					if (((ItemType)info.Type) == ItemType.Bux)
					{
						count += rate;
					}
				}
				if (count > 0)
				{
					if (bonus == null)
					{
						bonus = BonusInfos.Create();
					}
					bonus.Add(ItemType.Bux, count, (int)ItemReason.Compensate);
				}
				// The message is added whenever the rate is positive, even if no Bux entry was
				// found.
				role.AddArtifactMsg("PassDiamond");
			}
			return bonus;
		}

		public override void OnCharged(Role role, Activity activity, int no)
		{
			// Only charge number 0 triggers the automatic VIP payout and the world-level charge
			// record.
			if (no == 0)
			{
				ActivityPromotio a = activity as ActivityPromotio;
				if (a != null && a.AutoVipBonus)
				{
					DoAutoBonus(role);
				}
				if (Config.HasShareTask)
				{
					((ETModel.World)GameWorld.I).Charge.AddActivityCharged(ID, no);
				}
			}
		}
	}
}
