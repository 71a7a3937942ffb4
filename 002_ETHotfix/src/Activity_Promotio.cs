/*
 * Base handler for promotion-style activities, with a basic and a VIP reward track for each config
 * number. DoBonus claims one number on the track that matches the activity's VIP state.
 * DoExpiredBonus runs on close, and can be called by subclasses; it mails every finished reward
 * that is not yet VIP-claimed in one batch. DoExtraBonus is empty here, so extra bonuses built in
 * this class are applied only by a subclass that overrides it.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public class Activity_Promotio : AActivityHandler
	{
		public override string DoBonus(Role role, int no)
		{
			ActivityPromotio activity = role.GetActivity<ActivityPromotio>(ID);
			if (activity == null)
			{
				return Activity.Message.Expired;
			}

			ActivityConfig config = activity.GetConfig(no);
			if (activity.IsVip)
			{
				List<BonusInfo> infos;
				// When the basic part was claimed earlier, only the VIP part is given; otherwise
				// the full bonus is given.
				if (activity.HasBasicBonus && activity.IsBonused(no))
				{
					infos = config.GetVipBonusInfos();
				}
				else
				{
					infos = config.GetBonusInfos();
				}
				activity.SetVipBonused(no);
				if (activity.HasBasicBonus)
				{
					activity.SetBonused(no);
				}

				role.GiveBonus(infos, Name);
				DoExtraBonus(role, activity, BuildExtraBonus(role, activity, config, null, true));

				LogToDB(role, activity, no, false, true);
			}
			else
			{
				activity.SetBonused(no);
				role.GiveBonus(config.GetBasicBonusInfo(), Name);

				LogToDB(role, activity, no, false, false);
			}
			return null;
		}

		protected override void OnClose(Role role, Activity activity)
		{
			DoExpiredBonus(role, activity);
		}

		protected override void DoExpiredBonus(Role role, Activity _activity, bool expired = true)
		{
			ActivityPromotio activity = _activity as ActivityPromotio;
			// A locked activity pays nothing on expiry.
			if (!activity.IsUnlock()) return;
			var dict = activity.GetConfigs();
			if (dict != null)
			{
				bool vip = activity.IsVip;
				BonusInfos bonus = BonusInfos.Create();
				BonusInfos extraBonus = null;
				foreach (var info in dict)
				{
					// Config number 0 is never paid here.
					if (info.Key == 0)
					{
						continue;
					}
					if (!activity.IsFinish(info.Key) || activity.IsVipBonused(info.Key))
					{
						continue;
					}

					// The VIP flag is set even for a non-VIP activity, so each reward is paid by
					// this method at most once.
					activity.SetVipBonused(info.Key);

					if (vip)
					{
						if (activity.HasBasicBonus && activity.IsBonused(info.Key))
						{
							bonus.Add(info.Value.GetVipBonusInfos());
						}
						else
						{
							bonus.Add(info.Value.GetBonusInfos());
						}
						// Extra bonuses build up across all configs and are applied once, after
						// the mail is sent.
						extraBonus = BuildExtraBonus(role, activity, info.Value, extraBonus);
						continue;
					}

					// A non-VIP activity receives only the basic part it has not claimed yet.
					if (activity.HasBasicBonus && !activity.IsBonused(info.Key))
					{
						bonus.Add(info.Value.GetBasicBonusInfo());
					}
				}
				var infos = bonus.Export();
				// When nothing is owed, no mail, extra bonus or log entry is produced.
				if (infos.Count > 0)
				{
					SendBonus(role, infos, expired);
					DoExtraBonus(role, activity, extraBonus);

					LogToDB(role, activity, 0, true, vip);
				}
			}
		}
		protected override void DoExtraBonus(Role role, Activity activity, BonusInfos bonusInfos) { }
	}


}
