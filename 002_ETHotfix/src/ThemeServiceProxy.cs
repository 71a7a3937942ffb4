/*
 * Serves role commands for theme activities by checking local theme state, then calling area, zone
 * or rank services. The lucky code commands check the role's theme locally and forward the request
 * to the area. On a successful exchange they record the result on the theme. The anniversary game
 * commands first check that the theme exists and is open and that its handler exists. Depending on
 * the handler's stage and its balance and battle flags, they join a camp or read camp totals or
 * rankings. Camp score targets grant bonuses once each, and the granted targets are remembered on
 * the theme.
 */
using ETModel;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ETHotfix
{
	/// <summary>
	/// 主题内容
	/// 代理
	/// </summary>
	[PlayServiceProxy(AppType.Theme, 2)]
	public class ThemeServiceProxy : GamePlayServiceProxy
	{
		/// <summary>
		/// Passes 9900 as the first base argument together with each method's own message id.
		/// </summary>
		protected class CommandAttribute : APlayServiceProxy.RoleCommandAttribute
		{
			public CommandAttribute(ushort msgId)
				: base(9900, msgId) { }
		}

		[Command(9901)]
		public async ETTask<DData> CMD_AREA_LUCKY_CODE_EXCHANGE(Role role, DData args)
		{
			int index = args.QueryInt("index", 0);
			ThemeLuckyCode theme = role.GetTheme<ThemeLuckyCode>(args.QueryInt("id", 0));
			string error = SingleComponent<ThemeComponent>.Instance.CheckLuckyCodeExchange(role, theme, index);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			// The role's actor id is added to args before they are sent on to the area.
			args.Set("role", role.ActorId);

			DData result = await SendArea((ushort)AreaMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, args);
			if (!ErrType.IsSuccess(result))
			{
				return result;
			}

			// The theme is updated only after the area reports success, so a failed exchange
			// leaves the index unmarked. The returned "value" becomes that index's code, and 0 is
			// stored if it is missing.
			theme.SetTaskBonused(index, true);
			theme.SetCode(index, result.QueryInt("value", 0));

			return result;
		}

		[Command(9902)]
		public async ETTask<DData> CMD_AREA_LUCKY_CODE_DISPLAY(Role role, DData args)
		{
			ThemeLuckyCode theme = role.GetTheme<ThemeLuckyCode>(args.QueryInt("id", 0));
			// A missing or closed theme gets an empty error string. Otherwise the args go to the
			// area unchanged.
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("");
			}

			DData result = await SendArea((ushort)AreaMessage.CMD_AREA_LUCKY_CODE_DISPLAY, args);
			return result;
		}

		[Command(9903)]
		public async ETTask<DData> CMD_AREA_LUCKY_CODE_BOARD(Role role, DData args)
		{
			ThemeLuckyCode theme = role.GetTheme<ThemeLuckyCode>(args.QueryInt("id", 0));
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("");
			}

			DData result = await SendArea((ushort)AreaMessage.CMD_AREA_LUCKY_CODE_BOARD, args);
			return result;
		}

		#region 周年庆游戏
		[Command(9904)]
		public async ETTask<DData> CMD_AREA_ANNIVERSARY_GAME_JOIN(Role role, DData args)
		{
			int id = args.QueryInt("id", 0);
			AnniversaryGame theme = role.GetTheme<AnniversaryGame>(id);
			Theme_AnniversaryGame handler = SingleComponent<ThemeComponent>.Instance.GetHandler<Theme_AnniversaryGame>(id);
			if (theme == null || handler == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			int stage = handler.Stage;

			// Once the game is balanced, a fixed all-zero camp result is returned without calling
			// the zone.
			if (handler.IsBalance)
			{
				//战斗已结算，看最终结果
				return AnniversaryGameZeroCamps(stage);
			}

			// Before the battle, a role with no camp, or with a camp from an earlier stage, only
			// receives the current camp counts. "camp" is forced to 0 in that reply.
			if (!handler.IsBattle)
			{
				//战斗未开始
				if (theme.Camp <= 0 || theme.JoinStage != stage)
				{
					//有未加入阵营，看目前的阵营人数
					DData stateRet = await Api.Zone.SendZone(handler.StartTime, (ushort)AreaMessage.CMD_AREA_ANNIVERSARY_GAME_CAMPS, new DData("id", id, "stage", stage));
					if (!ErrType.IsSuccess(stateRet))
					{
						return stateRet;
					}
					stateRet.SetInt("camp", 0);
					return stateRet;
				}
			}

			// This is reached during the battle or when the role already joined this stage. On
			// success, the zone's camp and the current stage are saved on the theme.
			DData args1 = new DData("id", id, "stage", stage, "guid", role.Guid, "power", role.MaxPower);
			DData ret = await Api.Zone.SendZone(handler.StartTime, (ushort)AreaMessage.CMD_AREA_ANNIVERSARY_GAME_JOIN, args1);
			if (!ErrType.IsSuccess(ret))
			{
				return ret;
			}
			theme.Camp = ret.QueryInt("camp", 0);
			theme.JoinStage = stage;
			return ret;
		}

		[Command(9905)]
		public async ETTask<DData> CMD_AREA_ANNIVERSARY_GAME_RANK(Role role, DData args)
		{
			int id = args.QueryInt("id", 0);
			AnniversaryGame theme = role.GetTheme<AnniversaryGame>(id);
			Theme_AnniversaryGame handler = SingleComponent<ThemeComponent>.Instance.GetHandler<Theme_AnniversaryGame>(id);
			if (theme == null || handler == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			// Only the camp is checked here, not JoinStage.
			if (theme.Camp <= 0)
			{
				return ResponseUtil.CommonError("Theme_AnniversaryGame_NoCamp");
			}

			int showNum = RankConfigCategory.Instance.Get(handler.RankType).ShowNum;
			// The sub type is derived from the activity id and the role's camp. Members ranked 1
			// through ShowNum are requested for the handler's rank date.
			int rankSubType = ThemeExtension.GetAnniversaryGameRankSubType(id, theme.Camp);
			RankMember[] list = await Api.Rank.QueryMembersAsync(handler.RankType, rankSubType, 1, showNum, handler.RankDate);
			return new DData("list", list);
		}

		[Command(9906)]
		public async ETTask<DData> CMD_AREA_ANNIVERSARY_GAME_CAMPS(Role role, DData args)
		{
			int id = args.QueryInt("id", 0);
			AnniversaryGame theme = role.GetTheme<AnniversaryGame>(id);
			Theme_AnniversaryGame handler = SingleComponent<ThemeComponent>.Instance.GetHandler<Theme_AnniversaryGame>(id);
			if (theme == null || handler == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			if (handler.IsBalance)
			{
				return AnniversaryGameZeroCamps(handler.Stage);
			}

			return await Api.Zone.SendZone(handler.StartTime, (ushort)AreaMessage.CMD_AREA_ANNIVERSARY_GAME_CAMPS, new DData("id", id, "stage", handler.Stage));
		}

		/// <summary>
		/// Sets "camp" and "camp1" to "camp4" to 0 next to the stage. These are the same keys read
		/// from zone camp replies.
		/// </summary>
		private static DData AnniversaryGameZeroCamps(int stage)
		{
			DData data = new DData("camp", 0, "stage", stage);
			for (int i = 1; i <= 4; i++)
			{
				data.SetLong("camp" + i, 0);
			}
			return data;
		}

		[Command(9907)]
		public async ETTask<DData> CMD_AREA_ANNIVERSARY_GAME_TARGET(Role role, DData args)
		{
			int id = args.QueryInt("id", 0);
			AnniversaryGame theme = role.GetTheme<AnniversaryGame>(id);
			Theme_AnniversaryGame handler = SingleComponent<ThemeComponent>.Instance.GetHandler<Theme_AnniversaryGame>(id);
			if (theme == null || handler == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			// Both a camp and a join in the current stage are required before targets can be
			// claimed.
			if (theme.Camp <= 0 || theme.JoinStage != handler.Stage)
			{
				return ResponseUtil.CommonError("Theme_AnniversaryGame_NoCamp");
			}

			DData ret = await Api.Zone.SendZone(handler.StartTime,
				(ushort)AreaMessage.CMD_AREA_ANNIVERSARY_GAME_CAMPS, new DData("id", id, "stage", handler.Stage));
			if (!ErrType.IsSuccess(ret))
			{
				return ret;
			}

			// For camp 2 this reads "camp2", and it defaults to 0 when the key is absent.
			long totalScore = ret.QueryLong("camp" + theme.Camp, 0);
			string error = SingleComponent<ThemeComponent>.Instance.CheckAnniversaryGameTargetAll(theme, totalScore);
			if (error != null)
			{
				return ResponseUtil.CommonError(error);
			}

			List<AnniversaryGameTargetConfig> list = AnniversaryGameTargetConfigCategory.Instance.GetConfigs(id);
			List<BonusInfo> bonus = new List<BonusInfo>();
			// Each target whose Score is reached and that is not yet bonused adds its bonuses and
			// is marked, so repeating the command grants nothing new. For example, a total of 500
			// against targets 100, 300 and 800 grants the first two.
			foreach (AnniversaryGameTargetConfig config in list)
			{
				if (totalScore >= config.Score && !theme.IsBonused(config.No))
				{
					bonus.AddRange(config.BonusInfos);
					theme.SetBonused(config.No, true);
				}
			}

			// All collected bonuses go out in one call, even when the list is empty.
			role.GiveBonus(bonus, "AnniversaryGame", 0);
			DData retValue = await ResponseUtil.SuccessTask();
			return retValue;
		}
		#endregion
	}
}
