/*
 * Server-side handlers for the engram forge feature: drawing chips, raising stars, battle core
 * awakening, decomposing, battle core leveling and talent-tree investment, plus static helpers for
 * rebuilding entry attributes and reading upgrade material counts. Each handler first requires
 * player.IsUnlock(164), then checks its inputs and materials before spending costs or removing
 * items. Items live in player.Role.EngramForgeItems keyed by id, and equipped items are refused as
 * material. When an equipped item or the role's forge state changes, the handler refreshes the
 * matching CultivateData attributes and queues an extra message (type 11) so the client resyncs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using NLog;
using Timer = ETModel.Timer;

namespace ETHotfix
{
	// 锻炉重打：服务端按品质词条池与锁定槽位构建重打词条。
	// [Server] 二 设计方案：10/第一部分 · 5 锻炉与重打
	internal static class EngramForgeRebuildHelper
	{
		/// <summary>
		/// A null config gives false; qualities 4 and 5 or above qualify for rebuilding.
		/// </summary>
		public static Boolean IsRebuildQuality(EngramForgeItemConfig config)
		{
			return config != null && (config.Quality == 4 || config.Quality >= 5);
		}

		/// <summary>
		/// Returns an empty list when "locks" is missing or empty, or entryNum is not positive, but
		/// null when any slot is invalid, so callers can tell "no locks" from "bad request". With
		/// entryNum 3: [0,2] gives [0,2]; [1,1] gives null (duplicate); [3] gives null (out of
		/// range).
		/// </summary>
		public static List<Int32> ParseLockSlots(DData args, Int32 entryNum)
		{
			List<Int32> locks = args.Query<List<Int32>>("locks");
			if (locks == null || locks.Count <= 0 || entryNum <= 0)
			{
				return new List<Int32>();
			}
			List<Int32> slotList = new List<Int32>(locks.Count);
			HashSet<Int32> slotSet = new HashSet<Int32>();
			for (Int32 i = 0; i < locks.Count; i++)
			{
				Int32 slot = locks[i];
				if (slot < 0 || slot >= entryNum || !slotSet.Add(slot))
				{
					return null;
				}
				slotList.Add(slot);
			}
			return slotList;
		}

		/// <summary>
		/// Reads the stored lock flags k0..k{entryNum-1}; an absent key counts as unlocked.
		/// Per-slot data uses three keys: k{i} lock flag, a{i} pool index, l{i} level.
		/// </summary>
		public static List<Int32> GetLockSlots(DData attrs, Int32 entryNum)
		{
			List<Int32> lockSlots = new List<Int32>();
			if (attrs == null || entryNum <= 0)
			{
				return lockSlots;
			}
			for (Int32 i = 0; i < entryNum; i++)
			{
				if (attrs.QueryBoolean($"k{i}", false))
				{
					lockSlots.Add(i);
				}
			}
			return lockSlots;
		}

		/// <summary>
		/// An entry exists only when both its pool index key and its level key are present.
		/// </summary>
		public static Boolean HasEntry(DData attrs, Int32 slot)
		{
			return attrs != null && attrs.Query($"a{slot}") != null && attrs.Query($"l{slot}") != null;
		}

		/// <summary>
		/// Builds a fresh attribute set in two passes. Locked slots keep their current index and
		/// level; unlocked slots are rerolled by weight. Returns an empty DData when the config or
		/// pools are missing, and null when a locked slot cannot be copied.
		/// </summary>
		public static DData BuildRebuildAttrs(EngramForgeItemConfig config, DData currentAttrs, HashSet<Int32> lockSlots)
		{
			DData attrs = new DData();
			if (config == null || config.EntryNum <= 0)
			{
				return attrs;
			}
			String[] attrPool = EngramForgeInfoExtension.GetEngramForgeAttrPool(config.Quality);
			Int32[] poolWeights = EngramForgeInfoExtension.GetEngramForgeAttrWeight(config.Quality);
			Int32[] levelWeights = EngramForgeInfoExtension.GetEngramForgeAttrLevelWeights(config.Quality);
			if (attrPool == null || attrPool.Length == 0 || levelWeights == null || levelWeights.Length == 0)
			{
				return attrs;
			}
			HashSet<Int32> usedPool = new HashSet<Int32>();
			for (Int32 i = 0; i < config.EntryNum; i++)
			{
				// Writes the flag for every slot, so unlocked slots get an explicit false rather
				// than a missing key.
				attrs.SetBoolean($"k{i}", lockSlots != null && lockSlots.Contains(i));
				if (lockSlots == null || !lockSlots.Contains(i))
				{
					continue;
				}
				// With a null currentAttrs both values become -1 and the whole build returns null.
				// Otherwise a missing key reads as 0.
				Int32 poolIndex = currentAttrs?.QueryInt($"a{i}", 0) ?? -1;
				Int32 level = currentAttrs?.QueryInt($"l{i}", 0) ?? -1;
				if (poolIndex < 0 || level < 0)
				{
					return null;
				}
				attrs.SetInt($"a{i}", poolIndex);
				attrs.SetInt($"l{i}", level);
				usedPool.Add(poolIndex);
			}
			// Runs only after every locked slot's index is in usedPool, so a rerolled slot cannot
			// take a locked slot's attribute, whatever the slot order.
			for (Int32 i = 0; i < config.EntryNum; i++)
			{
				if (lockSlots != null && lockSlots.Contains(i))
				{
					continue;
				}
				List<Int32> candidates = new List<Int32>(attrPool.Length);
				for (Int32 p = 0; p < attrPool.Length; p++)
				{
					if (!usedPool.Contains(p))
					{
						candidates.Add(p);
					}
				}
				// When every pool index is already used, the whole pool becomes eligible again.
				// With a pool of 3 and 4 entries, the fourth unlocked slot may repeat one of the
				// first three.
				if (candidates.Count <= 0)
				{
					for (Int32 p = 0; p < attrPool.Length; p++)
					{
						candidates.Add(p);
					}
				}
				Int32 poolIndex = EngramForgeInfoExtension.SelectEngramForgeAttrPoolIndex(candidates, poolWeights);
				Int32 level = SelectWeight(levelWeights);
				attrs.SetInt($"a{i}", poolIndex);
				attrs.SetInt($"l{i}", level);
				// Recording the pick keeps later slots in this pass from choosing the same index
				// while unused ones remain.
				usedPool.Add(poolIndex);
			}
			return attrs;
		}

		/// <summary>
		/// The rebuilt result is applied only when the client sends "save" as true; it defaults to
		/// false.
		/// </summary>
		public static Boolean ShouldApplyRebuildResult(DData args)
		{
			return args.QueryBoolean("save", false);
		}

		/// <summary>
		/// Works on the object returned by CloneEngramForgeItemData, or a new DData when that
		/// returns null, and returns it. Unlocking removes the key instead of writing false, which
		/// GetLockSlots reads the same way.
		/// </summary>
		public static DData SetLockState(DData attrs, Int32 slot, Boolean isLock)
		{
			DData nextAttrs = EngramForgeInfoExtension.CloneEngramForgeItemData(attrs) ?? new DData();
			if (isLock)
			{
				nextAttrs.SetBoolean($"k{slot}", true);
			}
			else
			{
				nextAttrs.Remove($"k{slot}");
			}
			return nextAttrs;
		}

		/// <summary>
		/// Sums only positive weights. If none is positive it returns level 0 without calling
		/// RandomX; otherwise it delegates the weighted pick to RandomX.I.Select.
		/// </summary>
		private static Int32 SelectWeight(Int32[] weights)
		{
			Int32 weightSum = 0;
			for (Int32 i = 0; i < weights.Length; i++)
			{
				weightSum += weights[i] > 0 ? weights[i] : 0;
			}
			if (weightSum <= 0)
			{
				return 0;
			}
			return RandomX.I.Select(weights, -1);
		}
	}

	// 服务器校验升星和战斗核心觉醒材料，禁止客户端直接扣材料或设置觉醒段。
	// [Server] 二 设计方案：10/第一部分 · 2.1 升星
	// [Server] 二 设计方案：10/第一部分 · 2.4 战斗核心觉醒
	internal static class EngramForgeItemUpHelper
	{
		/// <summary>
		/// Star and awaken rows share the EngramForgeItemUpConfig table. Star rows are keyed by the
		/// current Star, and awaken rows by this offset plus Awake: Awake 0 reads row 5, Awake 2
		/// reads row 7.
		/// </summary>
		private const Int32 AwakenUpConfigIdOffset = 5;

		public static EngramForgeItemUpConfig GetStarConfig(EngramForgeItemEns item)
		{
			return item == null ? null : EngramForgeItemUpConfigCategory.Instance.Get(item.Star);
		}

		public static EngramForgeItemUpConfig GetAwakenConfig(EngramForgeItemEns item)
		{
			return item == null ? null : EngramForgeItemUpConfigCategory.Instance.Get(AwakenUpConfigIdOffset + item.Awake);
		}

		/// <summary>
		/// Returns -1 for a null item or missing row, which callers treat as an error. Negative
		/// config counts are clamped to 0.
		/// </summary>
		public static Int32 GetStarNeedCount(EngramForgeItemEns item)
		{
			EngramForgeItemUpConfig config = GetStarConfig(item);
			return config == null ? -1 : Math.Max(0, config.SameItem);
		}

		public static Int32 GetAwakenRedNeedCount(EngramForgeItemEns item)
		{
			EngramForgeItemUpConfig config = GetAwakenConfig(item);
			// AwakenItem1 gives the red material count and AwakenItem2 the orange count used by
			// the awaken handler's redList and orangeList.
			return config == null ? -1 : Math.Max(0, config.AwakenItem1);
		}

		public static Int32 GetAwakenOrangeNeedCount(EngramForgeItemEns item)
		{
			EngramForgeItemUpConfig config = GetAwakenConfig(item);
			return config == null ? -1 : Math.Max(0, config.AwakenItem2);
		}
	}

	/// <summary>
	/// 机魂锻造-抽取（服务端通用入口）
	/// </summary>
	public class CMD_ENGRAMFORGE_DRAW : RoleCommand
	{
		public override UInt16 GetMsgID()
		{
			// The message id routes client requests to this handler.
			return 9700;
		}

		// [Server] 二 设计方案：10/第一部分 · 1.3 机魂芯片抽取
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock(164))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			// Only batch sizes 1, 10 and 50 are accepted.
			Int32 num = args.QueryInt("n", 0);
			if (num != 1 && num != 10 && num != 50)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// Checks run in this order: the forge level simulation, bag capacity, then the cost.
			// The cost is spent only after all three pass.
			if (!CanDrawEngramForge(player.Role, num))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (!EngramForgeDrawLimitHelper.CanDraw(player.Role, num))
			{
				return ResponseUtil.CommonError("Bag_Full");
			}
			if (!player.Role.CheckCost(1464, num))
			{
				return ResponseUtil.CommonError("NotEnough_Item");
			}
			// One unit of item 1464 is charged per draw, for the whole batch at once, before any
			// draw runs.
			player.CostItem(1464, num, "机魂芯片抽取", true);

			DData[] draws = new DData[num];
			for (Int32 i = 0; i < num; i++)
			{
				DData draw = player.Role.DrawEngramForgeOnce("机魂芯片抽取");
				if (draw == null)
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				draws[i] = draw;
			}

			// "draw" carries the first result for single-draw clients, and "draws" carries the
			// full batch.
			DData result = new DData("draw", draws[0], "draws", draws, "bonus", player.Role.ExportBonus());
			return result;
		}

		// [Server] 二 设计方案：10/第一部分 · 1.2 开箱经验值与进阶
		private static Boolean CanDrawEngramForge(Role role, Int32 num)
		{
			// Simulates num draws on local copies of level and exp without touching
			// EngramForgeInfo. Each draw adds 1 exp while the current level's Exp is positive, and
			// overflow carries across level-ups. Example: level 1 with Exp 3 and exp 2: the first
			// draw reaches 3, moves to level 2 with exp 0, and the next draws continue there.
			Int32 level = role.EngramForgeInfo.ForgeLevel;
			Int32 exp = role.EngramForgeInfo.ForgeExp;
			for (Int32 i = 0; i < num; i++)
			{
				EngramForgeLevelConfig cfg = EngramForgeInfoExtension.GetDrawLevelConfig(level);
				if (cfg == null)
				{
					return false;
				}
				if (cfg.Exp > 0)
				{
					exp += 1;
					// Allows several level-ups in one step. If it reaches a level with no config,
					// the next iteration gets null and the whole draw is refused. A final level
					// whose Exp is 0 stops gaining exp and allows unlimited draws.
					while (cfg != null && cfg.Exp > 0 && exp >= cfg.Exp)
					{
						exp -= cfg.Exp;
						level++;
						cfg = EngramForgeInfoExtension.GetDrawLevelConfig(level);
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// 机魂锻造-升星（消耗同款 1 星芯片）
	/// </summary>
	public class CMD_ENGRAMFORGE_UPSTAR : RoleCommand
	{
		public override UInt16 GetMsgID()
		{
			return 9701;
		}

		// [Server] 二 设计方案：10/第一部分 · 2.1 升星
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			// iid is the item being upgraded; "list" holds the ids of the copies to consume.
			Int64 iid = args.QueryLong("iid", 0);
			List<Int64> srcIds = args.QueryLongList("list", false);
			if (!player.IsUnlock(164))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}
			EngramForgeItemEns item = player.Role.EngramForgeItems.Get(iid);
			if (item == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			EngramForgeItemConfig itemCfg = EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
			if (itemCfg == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// The max star is the highest Level among attribute configs of the same quality. A
			// quality with no rows gives 0 and is rejected.
			Int32 maxStar = GetEngramForgeMaxStar(itemCfg.Quality);
			if (maxStar <= 0 || item.Star >= maxStar)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			Int32 needCount = EngramForgeItemUpHelper.GetStarNeedCount(item);
			if (needCount < 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// The number of materials must equal the configured count exactly; extra materials are
			// refused, not ignored.
			if (srcIds == null || srcIds.Count != needCount)
			{
				return ResponseUtil.CommonError("NotEnough_Material");
			}
			// The set rejects repeated ids and the target used as its own material.
			HashSet<Int64> hashSet = new HashSet<Int64>();
			foreach (Int64 id in srcIds)
			{
				if (id == iid || !hashSet.Add(id))
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				EngramForgeItemEns src = player.Role.EngramForgeItems.Get(id);
				// Each material must be the same class, exactly 1 star, never awakened, and not
				// equipped.
				if (src == null || src.ClassId != item.ClassId || src.Star != 1 || src.Awake > 0 || player.Role.EngramForgeInfo.IsEquipped(id))
				{
					return ResponseUtil.CommonError("Data_Error");
				}
			}
			String tag = "机魂芯片升星";
			List<DData> consumeList = new List<DData>(srcIds.Count);
			// Removal starts only after every material passes, so a rejected request consumes
			// nothing. Snapshots are exported before removal so decomposition can restore them
			// later.
			foreach (Int64 id in srcIds)
			{
				EngramForgeItemEns src = player.Role.EngramForgeItems.Get(id);
				consumeList.Add(src.ExportSnapshot());
				LogUtil.LogItem(player.Role, src.ClassId, 0, 1, tag);
				player.Role.EngramForgeItems.Remove(id.UID());
			}
			// The base snapshot is taken before Star is raised, and only if none exists, so later
			// upgrades keep the first one.
			if (item.BaseItemData == null)
			{
				item.BaseItemData = item.BuildBaseSnapshot();
			}
			item.AppendConsumeSnapshots(consumeList);
			item.Star += 1;
			// Only an equipped item affects live attributes, so only then are they recomputed and
			// the client notified.
			if (player.Role.EngramForgeInfo.IsEquipped(iid))
			{
				player.Role.CultivateData.RefreshEngramForgeItemAttr();
				player.AddExtraMessage(11, 51L);
			}
			DData result = await ResponseUtil.SuccessTask();
			return result;
		}

		private static Int32 GetEngramForgeMaxStar(Int32 quality)
		{
			// Scans every attribute config on each call.
			Int32 maxStar = 0;
			foreach (EngramForgeItemAttrConfig attrCfg in EngramForgeItemAttrConfigCategory.Instance.Values)
			{
				if (attrCfg.Quality == quality)
				{
					maxStar = Math.Max(maxStar, attrCfg.Level);
				}
			}
			return Math.Max(0, maxStar);
		}
	}

	/// <summary>
	/// 机魂战斗核心觉醒
	/// </summary>
	public class CMD_ENGRAMFORGE_BATTLE_AWAKEN : RoleCommand
	{
		/// <summary>
		/// Awakening requires at least this star, and Awake runs from 0 up to this cap, one level
		/// per request.
		/// </summary>
		private const Int32 EngramForgeAwakeNeedStar = 5;
		private const Int32 EngramForgeAwakeMaxLevel = 5;

		public override UInt16 GetMsgID()
		{
			return 9706;
		}

		// [Server] 二 设计方案：10/第一部分 · 2.4 战斗核心觉醒
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock(164))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			Int64 iid = args.QueryLong("iid", 0);
			EngramForgeItemEns item = player.Role.EngramForgeItems.Get(iid);
			if (item == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			EngramForgeItemConfig itemCfg = EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
			if (itemCfg == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// [Server] 二 设计方案：10/第一部分 · 2.4 仅 5 星 SSR 战斗核心可觉醒。
			if (itemCfg.Quality != 5 || item.Star < EngramForgeAwakeNeedStar || item.Awake >= EngramForgeAwakeMaxLevel)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// Both counts come from row 5 + Awake, so requirements can differ per awaken step.
			Int32 redNeedCount = EngramForgeItemUpHelper.GetAwakenRedNeedCount(item);
			Int32 orangeNeedCount = EngramForgeItemUpHelper.GetAwakenOrangeNeedCount(item);
			if (redNeedCount < 0 || orangeNeedCount < 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			List<Int64> redList = args.QueryLongList("redList", false);
			List<Int64> orangeList = args.QueryLongList("orangeList", false);
			if (redList == null || orangeList == null || redList.Count != redNeedCount || orangeList.Count != orangeNeedCount)
			{
				return ResponseUtil.CommonError("NotEnough_Material");
			}

			// One id set is shared by both lists, so the same item cannot count as both a red and
			// an orange material.
			HashSet<Int64> usedIds = new HashSet<Int64>();
			if (!CheckEngramForgeAwakeMaterials(player, iid, redList, usedIds, true)
				|| !CheckEngramForgeAwakeMaterials(player, iid, orangeList, usedIds, false))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// Removal happens only after both lists pass validation.
			foreach (Int64 srcIid in redList)
			{
				RemoveEngramForgeAwakeMaterial(player, srcIid);
			}
			foreach (Int64 srcIid in orangeList)
			{
				RemoveEngramForgeAwakeMaterial(player, srcIid);
			}

			item.Awake += 1;
			if (player.Role.EngramForgeInfo.IsEquipped(iid))
			{
				player.Role.CultivateData.RefreshEngramForgeItemAttr();
				player.AddExtraMessage(11, 51L);
			}
			return ResponseUtil.Success;
		}

		// [Server] 二 设计方案：10/第一部分 · 2.4 材料资格：红色为品质 4 的 1 星，橙色为品质 3 的 5 星，均不得觉醒或装备。
		private static Boolean CheckEngramForgeAwakeMaterials(Player player, Int64 targetIid, List<Int64> list, HashSet<Int64> hashSet, Boolean isRed)
		{
			// Stops at the first failing id. Ids added to the set before a failure are left there,
			// and the caller discards the set on failure.
			if (player == null || list == null || hashSet == null)
			{
				return false;
			}
			foreach (Int64 srcIid in list)
			{
				if (srcIid == targetIid || !hashSet.Add(srcIid))
				{
					return false;
				}
				EngramForgeItemEns src = player.Role.EngramForgeItems.Get(srcIid);
				if (src == null || src.Awake > 0 || player.Role.EngramForgeInfo.IsEquipped(srcIid))
				{
					return false;
				}
				EngramForgeItemConfig srcCfg = EngramForgeItemConfigCategory.Instance.Get(src.ClassId);
				if (srcCfg == null)
				{
					return false;
				}
				if (isRed)
				{
					if (srcCfg.Quality != 4 || src.Star != 1)
					{
						return false;
					}
				}
				else if (srcCfg.Quality != 3 || src.Star != 5)
				{
					return false;
				}
			}
			return true;
		}

		// [Server] 二 设计方案：10/第一部分 · 2.4 觉醒材料固定不给分解字典。
		private static void RemoveEngramForgeAwakeMaterial(Player player, Int64 iid)
		{
			// A missing id is skipped silently. Unlike star-up consumption, no snapshot is
			// recorded, so decomposing the target later cannot return these materials.
			EngramForgeItemEns src = player.Role.EngramForgeItems.Get(iid);
			if (src == null)
			{
				return;
			}
			LogUtil.LogItem(player.Role, src.ClassId, 0, 1, "机魂战斗核心觉醒");
			player.Role.EngramForgeItems.Remove(iid.UID());
		}
	}

	/// <summary>
	/// 机魂锻造-自由分解
	/// </summary>
	public class CMD_ENGRAMFORGE_DEC : RoleCommand
	{
		public override UInt16 GetMsgID()
		{
			return 9702;
		}

		// [Server] 二 设计方案：10/第一部分 · 1.4 分解
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock(164))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			// Accepts 1 to 50 ids per request.
			List<Int64> ids = GetDecomposeList(args);
			if (ids == null || ids.Count <= 0 || ids.Count > 50)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			HashSet<Int64> usedIds = new HashSet<Int64>();
			Int32 totalDecNum = 0;
			List<DData> restoreList = new List<DData>();
			List<Int64> decomposeIds = new List<Int64>(ids.Count);
			// Sorts each item into one of two paths. An unawakened item of star 1 or less is
			// destroyed for cfg.DecNum of item 1465. A higher-star item is reverted: its base
			// snapshot and each consumed snapshot are queued for re-adding. A 3-star item with two
			// consumed copies yields 3 snapshots and no DecNum.
			foreach (Int64 iid in ids)
			{
				if (!usedIds.Add(iid))
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				EngramForgeItemEns item = player.Role.EngramForgeItems.Get(iid);
				if (item == null)
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				if (player.Role.EngramForgeInfo.IsEquipped(iid))
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				EngramForgeItemConfig cfg = EngramForgeItemConfigCategory.Instance.Get(item.ClassId);
				if (cfg == null)
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				// Awakened items cannot be decomposed at all.
				if (item.Awake > 0)
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				if (item.Star <= 1)
				{
					// Single-star items of quality 3 or higher are refused on this path.
					if (cfg.Quality >= 3)
					{
						return ResponseUtil.CommonError("Data_Error");
					}
					totalDecNum += cfg.DecNum;
					decomposeIds.Add(iid);
					continue;
				}
				restoreList.Add(item.ExportBaseSnapshot());
				if (item.ConsumeList != null)
				{
					// Null snapshots are dropped and each remaining one is cloned before being
					// queued.
					restoreList.AddRange(item.ConsumeList
						.Where(snapshot => snapshot != null)
						.Select(EngramForgeInfoExtension.CloneEngramForgeItemData));
				}
				decomposeIds.Add(iid);
			}
			// Every snapshot is checked before any item is removed, so a bad snapshot blocks the
			// whole batch.
			if (!CanRestoreEngramForgeSnapshots(player.Role, restoreList))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			String tag = "机魂芯片分解";
			foreach (Int64 iid in decomposeIds)
			{
				EngramForgeItemEns item = player.Role.EngramForgeItems.Get(iid);
				if (item != null)
				{
					LogUtil.LogItem(player.Role, item.ClassId, 0, 1, tag);
					player.Role.EngramForgeItems.Remove(iid.UID());
				}
			}
			foreach (DData data in restoreList)
			{
				// Once items are removed, a failing restore is logged and skipped so the remaining
				// snapshots are still added.
				if (player.Role.AddEngramForgeSnapshot(data, tag, 0, 0) <= 0)
				{
					player.Role.LogError($"Bad engram forge snapshot restore failed, classId:{data?.QueryInt("ClassId", 0)}");
					continue;
				}
				LogUtil.LogItem(player.Role, data.QueryInt("ClassId", 0), 1, 1, tag, true);
			}
			// The dust reward for single-star items is paid once for the batch total.
			if (totalDecNum > 0)
			{
				player.GiveBonus(1465, totalDecNum, tag, 0, 0);
			}
			return new DData("bonus", player.Role.ExportBonus());
		}

		// [Server] 二 设计方案：10/第一部分 · 1.4 分解（存量按快照修复）
		private static Boolean CanRestoreEngramForgeSnapshots(Role role, List<DData> restoreList)
		{
			// An empty list passes, which is the case when every item was single-star.
			if (restoreList == null || restoreList.Count <= 0)
			{
				return true;
			}
			foreach (DData data in restoreList)
			{
				if (!EngramForgeInfoExtension.CanAddEngramForgeSnapshot(data))
				{
					if (role != null)
					{
						role.LogError($"Bad engram forge snapshot before decompose, classId:{data?.QueryInt("ClassId", 0)}");
					}
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Takes the first non-empty list among "list" and "ids", then falls back to a single
		/// positive "iid". Returns null when none is given, which the caller rejects.
		/// </summary>
		private static List<Int64> GetDecomposeList(DData args)
		{
			List<Int64> ids = args.QueryLongList("list", false);
			if (ids?.Count > 0)
			{
				return ids;
			}
			ids = args.QueryLongList("ids", false);
			if (ids?.Count > 0)
			{
				return ids;
			}
			Int64 iid = args.QueryLong("iid", 0);
			return iid > 0 ? new List<Int64> { iid } : null;
		}
	}

	/// <summary>
	/// 机魂锻造-战斗核心升级
	/// </summary>
	public class CMD_ENGRAMFORGE_BATTLE_LEVEL : RoleCommand
	{
		public override UInt16 GetMsgID()
		{
			return 9703;
		}

		// [Server] 二 设计方案：10/第一部分 · 2.2 战斗核心升级
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock(164))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			EngramForgeInfo info = player.Role.EngramForgeInfo;
			// [Server] 二 设计方案：10/第一部分 · 2.2 服务端从战斗核心 1 级开始找下一级。
			Int32 nextLevel = info.BattleLevel + 1;
			// A missing next-level row means the battle core is already at its top level.
			EngramForgeBattleLevelConfig nextCfg = EngramForgeBattleLevelConfigCategory.Instance.Get(nextLevel);
			if (nextCfg == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			Int32 needItem = nextCfg.Item1;
			// isStar switches the currency cost: Item2 diamonds instead of gold. Item1 of item
			// 1465 is charged in both cases. With isStar true and Item2 100, the player pays 100
			// diamonds and no gold.
			Int32 needDiamond = nextCfg.isStar ? nextCfg.Item2 : 0;
			Int32 needGold = nextCfg.isStar ? 0 : nextCfg.Gold;
			// [Server] 二 设计方案：10/第一部分 · 2.2 扣材料/金币/钻石。
			if (needItem > 0 && !player.CheckCost(1465, needItem))
			{
				return ResponseUtil.CommonError("NotEnough_Item");
			}
			if (needGold > 0 && !player.CheckGold(needGold))
			{
				return ResponseUtil.CommonError("NotEnough_Gold");
			}
			if (needDiamond > 0 && !player.CheckDiamond(needDiamond))
			{
				return ResponseUtil.CommonError("NotEnough_Diamond");
			}

			// All three balances were checked above, so these spends run only after every check
			// has passed.
			if (needItem > 0)
			{
				player.CostItem(1465, needItem, "机魂战斗核心升级", true);
			}
			if (needGold > 0)
			{
				player.CostItem(1001, needGold, "机魂战斗核心升级", true);
			}
			if (needDiamond > 0)
			{
				player.UseDiamond(needDiamond, "机魂战斗核心升级");
			}
			// The level is raised before the reward, and AddItem grants item 1467, the currency
			// the talent tree spends.
			info.BattleLevel = nextLevel;
			if (nextCfg.AddItem > 0)
			{
				player.GiveBonus(1467, nextCfg.AddItem, "机魂战斗核心升级", 101, 0);
			}
			// Recomputes battle core attributes and sends extra message 50.
			player.Role.CultivateData.RefreshEngramForgeAttr();
			player.AddExtraMessage(11, 50L);
			return ResponseUtil.Success;
		}
	}

	// [Server] 二 设计方案：10/第一部分 · 1.3 机魂芯片抽取 容量上限
	internal static class EngramForgeDrawLimitHelper
	{
		public static Boolean CanDraw(Role role, Int32 drawCount)
		{
			if (role?.EngramForgeItems == null || drawCount <= 0)
			{
				return false;
			}
			// The bag holds at most 1000 chips. With 995 held, a 10-draw is refused but a single
			// draw passes. A non-positive cap would remove the limit.
			Int32 maxCount = 1000;
			return maxCount <= 0 || role.EngramForgeItems.Count + drawCount <= maxCount;
		}
	}

	/// <summary>
	/// 机魂锻造-自定义投入（天赋树升级）
	/// </summary>
	public class CMD_ENGRAMFORGE_CUSTOM : RoleCommand
	{
		public override UInt16 GetMsgID()
		{
			return 9704;
		}

		// [Server] 二 设计方案：10/第一部分 · 3 机魂天赋树
		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			if (!player.IsUnlock(164))
			{
				return ResponseUtil.CommonError("Unlock_Function");
			}

			// Default-open (isFree) nodes cannot be invested in.
			Int32 id = GetCustomConfigId(args);
			EngramForgeCustomConfig cfg = EngramForgeCustomConfigCategory.Instance.Get(id);
			if (cfg == null || cfg.isFree)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			EngramForgeInfo info = player.Role.EngramForgeInfo;
			// [Server] 二 设计方案：10/第一部分 · 3 档位升级只接受下一档。
			Int32 level = info.GetCustomLevel(cfg.Id);
			// Slot nodes cap at level 1 and the other nodes at 5.
			Int32 maxLevel = GetCustomMaxLevel(cfg);
			if (maxLevel <= 0 || level >= maxLevel)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			if (!CheckCustomUnlock(cfg, info))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// Each level costs NeedNum of item 1467. Nodes with NeedNum 0 level for free.
			if (cfg.NeedNum > 0 && !player.CheckCost(1467, cfg.NeedNum))
			{
				return ResponseUtil.CommonError("NotEnough_Item");
			}
			if (cfg.NeedNum > 0)
			{
				player.CostItem(1467, cfg.NeedNum, "机魂天赋树", true);
			}
			// Advances exactly one level per request, then refreshes talent attributes.
			info.SetCustomLevel(cfg.Id, level + 1);
			player.Role.CultivateData.RefreshEngramForgeCustomAttr();
			player.AddExtraMessage(11, 52L);
			return ResponseUtil.Success;
		}

		internal static Int32 GetCustomMaxLevel(EngramForgeCustomConfig config)
		{
			if (config == null)
			{
				return 0;
			}
			return config.isSlot ? 1 : 5;
		}

		/// <summary>
		/// Returns the first positive value among "id", "cfg" and "no"; otherwise "index" as given,
		/// which may be 0.
		/// </summary>
		private static Int32 GetCustomConfigId(DData args)
		{
			Int32 id = args.QueryInt("id", 0);
			if (id > 0)
			{
				return id;
			}
			id = args.QueryInt("cfg", 0);
			if (id > 0)
			{
				return id;
			}
			id = args.QueryInt("no", 0);
			if (id > 0)
			{
				return id;
			}
			return args.QueryInt("index", 0);
		}

		// -------------------------------------------------------------------
		// [Server] 二 设计方案：10/第一部分 · 3 天赋树方案（二 / 设计方案）
		//  - (id)              : 开点唯一标识
		//  - isFree            : 是否默认开放（1=默认开启无需投入）
		//  - points            : 解锁所需前置点位集合
		//  - isSlot            : 是否为槽位节点（槽位满级 1，其余满级 5）
		//  - NeedItem/NeedNum  : 投入类型 / 数量（客户端通用背包字段）
		//  - UnlcokType        : 0=前置点位全部开启 / 1=前置点位全部满级 / 2=任一前置满级且累计投入达到阈值
		//  - UnlockValue       : 累计投入阈值（UnlcokType=2 时使用）
		// -------------------------------------------------------------------
		internal static Boolean CheckCustomUnlock(
			EngramForgeCustomConfig config,
			EngramForgeInfo info,
			Int32 customSpentCore = -1)
		{
			// customSpentCore lets a caller pass a precomputed total. The default -1 makes type 2
			// recompute it from every node.
			if (config == null || info == null)
			{
				return false;
			}
			if (config.isFree)
			{
				return true;
			}
			switch (config.UnlcokType)
			{
				case 0:
					return CheckCustomPointsActive(info, config.Points);
				case 1:
					return CheckCustomPointsMaxLevel(info, config.Points);
				case 2:
				    // [Server] 二 设计方案：10/第一部分 · 3 解锁科技花费按“同科科技”统计
				    return CheckAnyCustomPointMaxLevel(info, config.Points)
					    && (customSpentCore >= 0
						    ? customSpentCore
						    : GetCustomSpentCore(info)) >= config.UnlockValue;
				// An unknown unlock type never unlocks.
				default:
					return false;
			}
		}

		/// <summary>
		/// An empty or missing prerequisite list counts as satisfied, so nodes without points
		/// unlock under type 0.
		/// </summary>
		private static Boolean CheckCustomPointsActive(EngramForgeInfo info, Int32[] points)
		{
			if (info == null || points == null || points.Length == 0)
			{
				return true;
			}
			foreach (Int32 pointId in points)
			{
				if (!IsCustomPointActive(info, pointId))
				{
					return false;
				}
			}
			return true;
		}

		private static Boolean CheckCustomPointsMaxLevel(EngramForgeInfo info, Int32[] points)
		{
			if (info == null || points == null || points.Length == 0)
			{
				return true;
			}
			foreach (Int32 pointId in points)
			{
				if (!IsCustomPointMaxLevel(info, pointId))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true for an empty list too, so type 2 with no points depends only on the
		/// spending threshold.
		/// </summary>
		private static Boolean CheckAnyCustomPointMaxLevel(EngramForgeInfo info, Int32[] points)
		{
			if (info == null || points == null || points.Length == 0)
			{
				return true;
			}
			foreach (Int32 pointId in points)
			{
				if (IsCustomPointMaxLevel(info, pointId))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A point that resolves to no id, or to an unknown config, counts as active, and free
		/// nodes are always active.
		/// </summary>
		private static Boolean IsCustomPointActive(EngramForgeInfo info, Int32 pointId)
		{
			Int32 customId = ResolveCustomPointConfigId(pointId);
			if (customId <= 0)
			{
				return true;
			}
			EngramForgeCustomConfig config = EngramForgeCustomConfigCategory.Instance.Get(customId);
			return config == null || config.isFree || info.IsCustomActive(customId);
		}

		private static Boolean IsCustomPointMaxLevel(EngramForgeInfo info, Int32 pointId)
		{
			Int32 customId = ResolveCustomPointConfigId(pointId);
			if (customId <= 0)
			{
				return true;
			}
			EngramForgeCustomConfig config = EngramForgeCustomConfigCategory.Instance.Get(customId);
			// An unknown config counts as not maxed here, while IsCustomPointActive treats the
			// same case as active.
			if (config == null)
			{
				return false;
			}
			if (config.isFree)
			{
				return true;
			}
			return info.GetCustomLevel(customId) >= GetCustomMaxLevel(config);
		}

		/// <summary>
		/// First tries the point as a config id, then looks it up as a slot node through
		/// GetSlotNode; 0 means unresolved.
		/// </summary>
		private static Int32 ResolveCustomPointConfigId(Int32 pointId)
		{
			if (pointId <= 0)
			{
				return 0;
			}
			EngramForgeCustomConfig config = EngramForgeCustomConfigCategory.Instance.Get(pointId);
			if (config != null)
			{
				return config.Id;
			}
			EngramForgeCustomConfig slotConfig = EngramForgeCustomConfigCategory.Instance.GetSlotNode(pointId);
			return slotConfig == null ? 0 : slotConfig.Id;
		}

		// [Server] 二 设计方案：10/第一部分 · 3 累计已投入核心统计
		private static Int32 GetCustomSpentCore(EngramForgeInfo info)
		{
			if (info == null)
			{
				return 0;
			}
			Int32 spentCore = 0;
			foreach (EngramForgeCustomConfig config in EngramForgeCustomConfigCategory.Instance.Values)
			{
				if (config != null && !config.isFree && config.NeedNum > 0)
				{
					Int32 level = info.GetCustomLevel(config.Id);
					if (level > 0)
					{
						spentCore += level * config.NeedNum;
					}
				}
			}
			return spentCore;
		}
	}
}
