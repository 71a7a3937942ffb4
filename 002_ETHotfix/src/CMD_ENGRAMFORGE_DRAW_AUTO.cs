/*
 * Runs a batch of 1, 10 or 50 engram chip draws and decomposes each drawn chip that misses the
 * client's keep rules. The command parses a Plan, checks that forge level configs cover every
 * draw, that the bag has room and that enough draw chips are held, then charges the whole batch
 * before drawing one at a time. EngramForgeDrawAutoHelper holds the parsing, the keep test,
 * decomposition and the reply shapes. Each draw adds one entry flagged by whether it was
 * decomposed, and the round data plus the exported bonus form the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 一键抽机魂芯片：服务端自动多抽，按前端传入的品质阈值和两条白字条件，吞没不达标品质并分解为零件
	/// 两词条条件固定为且关系，服务端会按枚举从 attrs 解析词条 key 比对
	/// 每轮结果包含 n(本轮次数) / ts / es
	/// </summary>
	public class CMD_ENGRAMFORGE_DRAW_AUTO : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return 9711;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock((int)ModuleId.EngramForge))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			EngramForgeDrawAutoHelper.Plan plan;
			if (!EngramForgeDrawAutoHelper.TryParse(args, out plan))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (!EngramForgeDrawAutoHelper.CanDraw(player.Role, plan.DrawCount))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (!EngramForgeDrawLimitHelper.CanDraw(player.Role, plan.DrawCount))
			{
				return ResponseUtil.CommonError("Bag_Full");
			}

			if (!player.Role.CheckCost((int)ItemId.DrawChip, plan.DrawCount))
			{
				return ResponseUtil.CommonError("NotEnough_Item");
			}

			// The whole batch is charged once, before any draw.
			player.CostItem((int)ItemId.DrawChip, plan.DrawCount, "机魂芯片自动抽", true);
			List<DData> entries = new List<DData>(plan.DrawCount);
			for (int i = 0; i < plan.DrawCount; ++i)
			{
				DData drawData = player.Role.DrawEngramForgeOnce("机魂芯片自动抽");
				// A null draw result ends the command with Data_Error.
				if (drawData == null)
				{
					return ResponseUtil.CommonError("Data_Error");
				}

				long iid = drawData.QueryLong("iid");
				// A draw without a positive iid, or whose item or config cannot be found, is never
				// filtered and is recorded as kept.
				EngramForgeItemEns item = iid > 0 ? player.Role.EngramForgeItems.Get(iid) : null;
				EngramForgeItemConfig config = item != null ? EngramForgeItemConfigCategory.Instance.Get(item.ClassId) : null;
				bool isDecomposed = false;
				if (item != null && config != null && !EngramForgeDrawAutoHelper.ShouldKeep(item, config, plan))
				{
					// The entry is built before Decompose removes the item; it is added only if
					// decomposition succeeds, otherwise the draw falls through and is recorded as
					// kept.
					DData autoEntry = EngramForgeDrawAutoHelper.BuildEntryData(drawData, item, true);
					if (EngramForgeDrawAutoHelper.Decompose(player.Role, item, config, "机魂芯片自动抽"))
					{
						entries.Add(autoEntry);
						isDecomposed = true;
					}
				}

				if (!isDecomposed)
				{
					entries.Add(EngramForgeDrawAutoHelper.BuildEntryData(drawData, item, false));
				}
			}

			DData returnArgs = new DData(2);
			returnArgs.SetData("round", EngramForgeDrawAutoHelper.BuildRoundData(plan.DrawCount, entries));
			returnArgs.SetData("bonus", player.Role.ExportBonus());
			return returnArgs;
		}
	}

	internal static class EngramForgeDrawAutoHelper
	{
		const string TimeKey = "ts";
		const string DrawCountKey = "n";
		const string EntriesKey = "es";
		const string RewardKey = "rw";
		const string ItemKey = "it";
		const string ItemIidKey = "iid";
		const string ItemClassIdKey = "cid";
		const string ItemDataKey = "db";
		const string DecomposedKey = "dec";

		/// <summary>
		/// Only n values of 1, 10 and 50 are accepted. q defaults to -1, and UseAndRelation is true
		/// when rel is absent and otherwise takes rel's value.
		/// </summary>
		public static bool TryParse(DData args, out Plan plan)
		{
			plan = null;
			if (args == null)
			{
				return false;
			}

			int drawCount = args.QueryInt("n");
			if (drawCount != 1 && drawCount != 10 && drawCount != 50)
			{
				return false;
			}

			plan = new Plan()
			{
				DrawCount = drawCount,
				MinQuality = args.QueryInt("q", -1),
				UseAttrFilter = args.QueryBoolean("fa", false),
				Attr1 = args.QueryString("a1"),
				Attr2 = args.QueryString("a2"),
				UseValueFilter = args.QueryBoolean("fv", false),
				MinValueLevel = args.QueryInt("v", 0),
				UseAndRelation = !args.ContainsKey("rel") || args.QueryBoolean("rel", false),
			};
			// A negative value level is clamped to 0, which also keeps absent per-entry levels
			// (read as -1) from ever matching.
			if (plan.MinValueLevel < 0)
			{
				plan.MinValueLevel = 0;
			}
			return true;
		}

		/// <summary>
		/// Replays forge level progression without changing it: each draw at a level with positive
		/// Exp adds one exp and levels up while exp reaches the threshold, and the batch fails if
		/// any draw starts at a level with no config. Example: level 3, exp 9, threshold 10, two
		/// draws: the first lifts to level 4 with exp 0, so level 4 must have a config for the
		/// second draw. A level whose Exp is 0 never advances.
		/// </summary>
		public static bool CanDraw(Role role, int num)
		{
			int level = role.EngramForgeInfo.ForgeLevel;
			int exp = role.EngramForgeInfo.ForgeExp;
			for (int i = 0; i < num; ++i)
			{
				EngramForgeLevelConfig config = EngramForgeInfoExtension.GetDrawLevelConfig(level);
				if (config == null)
				{
					return false;
				}

				// 逐次抽取会先结算当前抽数，再决定下一抽是否越过经验上限
				if (config.Exp > 0)
				{
					exp = exp + 1;
					while (config != null && config.Exp > 0 && exp >= config.Exp)
					{
						exp = exp - config.Exp;
						level = level + 1;
						config = EngramForgeInfoExtension.GetDrawLevelConfig(level);
					}
				}
			}
			return true;
		}

		// 橙色及以上品质直接保留；其余品质必须达到 minQuality，再按属性/数值条件筛选
		public static bool ShouldKeep(EngramForgeItemEns item, EngramForgeItemConfig config, Plan plan)
		{
			if (item == null || config == null || plan == null)
			{
				return false;
			}

			if (config.Quality.IsQualityGreaterOrEqual(Quality.Orange))
			{
				return true;
			}

			if (config.Quality < plan.MinQuality)
			{
				return false;
			}

			// A filter that is switched off counts as matched; with both on, the plan picks AND or
			// OR, and with neither on, any chip past the quality floor is kept.
			bool matchAttr = !plan.UseAttrFilter || CheckAttrFilter(item, config, plan);
			bool matchValue = !plan.UseValueFilter || CheckValueFilter(item, config, plan.MinValueLevel);
			if (plan.UseAttrFilter && plan.UseValueFilter)
			{
				return plan.UseAndRelation ? matchAttr && matchValue : matchAttr || matchValue;
			}

			if (plan.UseAttrFilter)
			{
				return matchAttr;
			}
			if (plan.UseValueFilter)
			{
				return matchValue;
			}
			return true;
		}

		/// <summary>
		/// Round reply: n is the batch size, ts the current game time and es the entries, never
		/// null.
		/// </summary>
		public static DData BuildRoundData(int drawCount, List<DData> entries)
		{
			DData data = new DData(3);
			data.SetInt(DrawCountKey, drawCount);
			data.SetInt(TimeKey, DateMgr.Game.Now);
			data.Set(EntriesKey, entries ?? new List<DData>());
			return data;
		}

		/// <summary>
		/// Each entry holds the reward as ID and Num from the draw, plus IID when positive, the dec
		/// flag, and the chip data under it only when an item exists.
		/// </summary>
		public static DData BuildEntryData(DData drawData, EngramForgeItemEns item, bool isDecomposed)
		{
			DData reward = new DData("ID", drawData.QueryInt("id"), "Num", drawData.QueryInt("num"));
			long iid = drawData.QueryLong(ItemIidKey);
			if (iid > 0)
			{
				reward.SetLong("IID", iid);
			}

			DData data = new DData(3);
			data.SetData(RewardKey, reward);
			data.SetBoolean(DecomposedKey, isDecomposed);
			if (item != null)
			{
				data.SetData(ItemKey, BuildItemData(item));
			}
			return data;
		}

		/// <summary>
		/// Snapshot checks run before any state changes, so a refused decomposition leaves the chip
		/// untouched; on success the chip is removed from Rewards and from the chip collection, and
		/// either DecNum cores or its restored snapshots are granted.
		/// </summary>
		public static bool Decompose(Role role, EngramForgeItemEns item, EngramForgeItemConfig config, string logFrom)
		{
			if (role == null || item == null || config == null)
			{
				return false;
			}

			// Star>1 时把所有快照还原成零件，否则只给基础分解返还
			List<DData> restoreList = null;
			if (item.Star > 1)
			{
				restoreList = BuildRestoreSnapshots(item);
				// 快照无法还原时不分解
				if (!CanRestoreSnapshots(role, restoreList))
				{
					return false;
				}
			}

			role.Rewards.Remove(item.IID);
			if (item.Star <= 1)
			{
				if (config.DecNum > 0)
				{
					role.GiveBonus((int)AwardType.EngramForgeCore, config.DecNum, logFrom);
				}
			}
			else
			{
				for (int j = 0; j < restoreList.Count; ++j)
				{
					role.AddEngramForgeSnapshot(restoreList[j], logFrom);
				}
			}
			LogUtil.LogItem(role, item.ClassId, 0, 1, logFrom);
			role.EngramForgeItems.Remove(RadixHelper.UID(item.IID));
			return true;
		}

		/// <summary>
		/// The list has the base snapshot first, followed by one clone per non-null consumed
		/// material, so a chip that consumed two materials yields three snapshots.
		/// </summary>
		static List<DData> BuildRestoreSnapshots(EngramForgeItemEns item)
		{
			List<DData> restoreList = new List<DData>();
			// 先还原原始基础态快照
			restoreList.Add(item.ExportBaseSnapshot());

			// 消耗过的材料快照逐个返还
			if (item.ConsumeList != null)
			{
				for (int i = 0; i < item.ConsumeList.Length; ++i)
				{
					DData consumeItem = item.ConsumeList[i];
					if (consumeItem != null)
					{
						restoreList.Add(EngramForgeInfoExtension.CloneEngramForgeItemData(consumeItem));
					}
				}
			}
			return restoreList;
		}

		/// <summary>
		/// An empty list, or any snapshot that cannot be added, fails the whole restore; only the
		/// first bad snapshot is logged.
		/// </summary>
		static bool CanRestoreSnapshots(Role role, List<DData> restoreList)
		{
			if (restoreList == null || restoreList.Count <= 0)
			{
				return false;
			}

			for (int i = 0; i < restoreList.Count; ++i)
			{
				DData data = restoreList[i];
				if (!EngramForgeInfoExtension.CanAddEngramForgeSnapshot(data))
				{
					// 快照无法添加时拒绝自动分解，避免扣掉机魂芯片又拿不到对应材料
					role?.LogError($"Bad auto decompose engram forge snapshot, classId:{data?.QueryInt(EngramForgeItemName.ClassId)}");
					return false;
				}
			}
			return true;
		}

		// 所选词条必须全部出现在芯片词条中
		static bool CheckAttrFilter(EngramForgeItemEns item, EngramForgeItemConfig config, Plan plan)
		{
			// Attr2 is dropped when it equals Attr1, so choosing the same attribute twice requires
			// it once; with neither set, the filter passes.
			List<string> filterAttrs = new List<string>(2);
			if (!string.IsNullOrEmpty(plan.Attr1))
			{
				filterAttrs.Add(plan.Attr1);
			}
			if (!string.IsNullOrEmpty(plan.Attr2) && plan.Attr2 != plan.Attr1)
			{
				filterAttrs.Add(plan.Attr2);
			}
			if (filterAttrs.Count == 0)
			{
				return true;
			}

			// 机魂芯片词条可能随机重复，属性条件是去重后的属性存在性匹配
			HashSet<string> entrySet = new HashSet<string>();
			for (int i = 0; i < config.EntryNum; ++i)
			{
				string strKey = EngramForgeInfoExtension.ResolveAttrKey(item.Attrs, config.Quality, i);
				if (!string.IsNullOrEmpty(strKey))
				{
					entrySet.Add(strKey);
				}
			}

			for (int i = 0; i < filterAttrs.Count; ++i)
			{
				if (!entrySet.Contains(filterAttrs[i]))
				{
					return false;
				}
			}
			return true;
		}

		// l{i} 是单词条等级分段；任意一条达到最低白字等级即命中
		static bool CheckValueFilter(EngramForgeItemEns item, EngramForgeItemConfig config, int minValueLevel)
		{
			if (item?.Attrs == null || config == null || config.EntryNum <= 0)
			{
				return false;
			}

			// Example: with l0 = 1, l1 = 3 and a minimum of 2, the second entry matches; an absent
			// l{i} reads as -1.
			for (int i = 0; i < config.EntryNum; ++i)
			{
				if (item.Attrs.QueryInt($"l{i}", -1) >= minValueLevel)
				{
					return true;
				}
			}
			return false;
		}

		static DData BuildItemData(EngramForgeItemEns item)
		{
			// Carries iid, cid and the full snapshot under db.
			DData data = new DData(3);
			data.SetLong(ItemIidKey, item.IID);
			data.SetInt(ItemClassIdKey, item.ClassId);
			data.SetData(ItemDataKey, item.ExportSnapshot());
			return data;
		}

		/// <summary>
		/// Parsed request: MinQuality defaults to -1, MinValueLevel is never negative, and
		/// UseAndRelation defaults to true.
		/// </summary>
		public sealed class Plan
		{
			public int DrawCount;
			public int MinQuality;
			public bool UseAttrFilter;
			public string Attr1;
			public string Attr2;
			public bool UseValueFilter;
			public int MinValueLevel;
			public bool UseAndRelation;
		}
	}
}
