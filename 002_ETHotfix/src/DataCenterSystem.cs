/*
 * Extension methods on DataCenterComponent that forward name lookups and gift-code redemptions to
 * the Login server with InnerCommand.Send, using commands 6001 to 6004. Shared codes found in
 * GiftCodeConfigCategory are checked and granted locally by ExchangeShareCode, which records the
 * claim per config Id in SerProfile. Other server codes go to Login, which returns a "type" that
 * selects the bonus. Channel codes always pass through Login first; shared ones are then finalized
 * locally without a bonus.
 */
using ETModel;

namespace ETHotfix
{
	public static class DataCenterSystem
	{
		/// <summary>
		/// 设置名字
		/// </summary>
		/// <param name="self"></param>
		/// <returns></returns>
		public static async ETTask<DData> TrySetName(this DataCenterComponent self, string guid, string name)
		{
			var route = await InnerCommand.Send(AppType.Login, 6001, new DData("guid", guid, "name", name));
			ErrType.IsSuccess(route);
			return route;
		}

		/// <summary>
		/// 查询名字
		/// </summary>
		/// <param name="self"></param>
		/// <param name="guid"></param>
		/// <returns></returns>
		public static async ETTask<string> GetNameByGuid(this DataCenterComponent self, string guid)
		{
			// GetNameByGuid and GetGuidByName share command 6002 and differ only in sending "guid"
			// or "name". Both return null on a failed reply or a missing "result".
			var route = await InnerCommand.Send(AppType.Login, 6002, new DData("guid", guid));
			if (!ErrType.IsSuccess(route))
			{
				return null;
			}
			return route.QueryString("result", null);
		}

		/// <summary>
		/// 查询角色
		/// </summary>
		/// <param name="self"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static async ETTask<string> GetGuidByName(this DataCenterComponent self, string name)
		{
			var route = await InnerCommand.Send(AppType.Login, 6002, new DData("name", name));
			if (!ErrType.IsSuccess(route))
			{
				return null;
			}
			return route.QueryString("result", null);
		}

		/// <summary>
		/// 通用兑换码
		/// </summary>
		/// <param name="self"></param>
		/// <param name="role"></param>
		/// <param name="code"></param>
		/// <returns></returns>
		public static async ETTask<DData> TryExchangeCode(this DataCenterComponent self, Role role, string code)
		{
			// Shared codes are matched first, so they never reach the 12-character rule below.
			var config = GiftCodeConfigCategory.Instance.GetShareCode(code);
			if (config != null)
			{
				return ExchangeShareCode(self, role, config, code);
			}

			// 区服兑换码
			if (code.Length != 12)
			{
				return ResponseUtil.CommonError("Code_Invalid");
			}

			// 发送账号服处理
			DData rd = new DData(5);
			rd.Set("guid", role.Guid);
			rd.Set("code", code);
			rd.Set("channel", role.Player.Channel);
			rd.Set("time", DateMgr.Game.Now);
			rd.Set("group", App.GetConfig<GameServerConfig>().Group);
			// A failed Login reply is passed back unchanged, so the client sees Login's own error
			// code.
			DData route = await InnerCommand.Send(AppType.Login, 6003, rd);
			if (!ErrType.IsSuccess(route))
			{
				return route;
			}


			// The returned type selects the GiftCodeConfig row whose bonus is granted. A type with
			// no row yields Code_Invalid.
			int type = route.QueryInt("type");
			var tb = GiftCodeConfigCategory.Instance.Get(type);
			if (tb == null)
			{
				return ResponseUtil.CommonError("Code_Invalid");
			}

			// 发奖
			role.GiveBonus(tb.GetBonusInfos(), "兑换码", 0);
			// 成功计数
			role.SerProfile.GiftCodeTimes++;
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 渠道兑换码
		/// </summary>
		/// <param name="self"></param>
		/// <param name="role"></param>
		/// <param name="code"></param>
		/// <returns></returns>
		public static async ETTask<DData> TryExchangeChannelCode(this DataCenterComponent self, Role role, string code)
		{
			var shareConfig = GiftCodeConfigCategory.Instance.GetShareCode(code);
			// The shared flag is sent to Login with the request and also decides the local path
			// after the reply.
			bool isShare = shareConfig != null;
			// 发送到账号服
			DData rd = new DData(5);
			rd.Set("account", role.Player.AccountR);
			rd.Set("code", code);
			rd.Set("server_id", role.DistId);
			rd.Set("guid", role.Guid);
			rd.Set("channel", role.Player.Channel);
			rd.Set("time", DateMgr.Game.Now);
			rd.Set("group", App.GetConfig<GameServerConfig>().Group);
			rd.Set("share", isShare);

			DData route = await InnerCommand.Send(AppType.Login, 6004, rd);
			if (!ErrType.IsSuccess(route))
			{
				return route;
			}

			// 渠道共享兑换码，在发到账号服之前校验是合法的了
			if (isShare)
			{
				// For shared codes, the local claim checks run only after Login succeeds, with
				// giveBonus false. Non-shared channel codes just increment GiftCodeTimes.
				return ExchangeShareCode(self, role, shareConfig, code, false);
			}
			var cm = role.SerProfile;
			cm.GiftCodeTimes = cm.GiftCodeTimes + 1;
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Checks run in this order: already claimed for this config Id, code validity, time
		/// window, then server group. Only when all of them pass is the claim flag set, the counter
		/// increased and, if requested, the bonus given. A start or end time of 0 or less means no
		/// bound; with end 1000 and now 1200, the code is rejected.
		/// </summary>
		private static DData ExchangeShareCode(this DataCenterComponent self,
			Role role, GiftCodeConfig config, string code, bool giveBonus = true)
		{
			// 是否领取
			if (role.SerProfile.IsShareCoded(config.Id))
			{
				return ResponseUtil.CommonError("Code_Type_Exchanged");
			}

			// 检测是否有效
			if (!config.IsValidShareCode(code))
			{
				return ResponseUtil.CommonError("Code_Invalid");
			}

			int now = DateMgr.Game.Now;
			// 检测时效，理论上面的时效不过这里是不会过
			// 然后上面不返回错误码，所以直接CommonError了
			int startTime = config.GetStartTime();
			if (startTime > 0 && now < startTime)
			{
				return ResponseUtil.CommonError("Code_Invalid");
			}
			int endTime = config.GetEndTime();
			if (endTime > 0 && endTime < now)
			{
				return ResponseUtil.CommonError("Code_Invalid");
			}

			// 检查有没有符合条件的组
			string[] groups = config.GetGroups();
			// A null or empty group list allows every server. Otherwise this server's Group, as a
			// string, must equal one entry exactly: Group 3 matches "3" but not "03".
			if (groups != null && groups.Length > 0)
			{
				int group = App.GetConfig<GameServerConfig>().Group;
				string sGroup = group.ToString();
				bool has = false;
				for (int i = 0; i < groups.Length; i++)
				{
					if (sGroup == groups[i])
					{
						has = true;
						break;
					}
				}
				if (!has)
				{
					return ResponseUtil.CommonError("Code_Invalid");
				}
			}

			role.SerProfile.SetShareCoded(config.Id, true);
			var cm = role.SerProfile;
			cm.GiftCodeTimes = cm.GiftCodeTimes + 1;
			// 发奖
			if (giveBonus)
			{
				role.GiveBonus(config.GetBonusInfos(), "兑换码", 0);
			}
			return ResponseUtil.Success;
		}
	}
}
