/*
 * Administrative REPL commands that print their results to the operator through the
 * ExecutionContext. Most per-player repairs check their arguments, then give RUN the target guid,
 * a callback that works on the value RUN passes in, and a label; a helper method on that value
 * makes the actual change. Other commands act on server-wide state: settling theme rankings on a
 * zone server, cloning one character onto newly generated accounts, exporting battle records as
 * indented JSON files, mailing compensation read from a tab-separated fix file, and deleting
 * legion or cross-server cup records. The string-time overloads convert times with Time and
 * default the threshold to 0 before reaching the long-based versions.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ETModel;
using static ETModel.Serializer;

namespace ETHotfix
{
	public partial class ReplCommandProvider: AReplCommandProvider
	{
		public ETTask RankBalanceTheme(ExecutionContext context, int themeId, long rankDate, long bonusTime)
		{
			// Passes 0 as the threshold so callers can omit it.
			return RankBalanceTheme(context, themeId, rankDate, bonusTime, 0);
		}

		public ETTask RankBalanceTheme(ExecutionContext context, int themeId, string rankDate, string bonusTime, int threshold)
		{
			// Both time strings go through Time to become the long values the numeric overload
			// takes.
			return RankBalanceTheme(context, themeId, Time(rankDate), Time(bonusTime), threshold);
		}

		public ETTask RankBalanceTheme(ExecutionContext context, int themeId, string rankDate, string bonusTime)
		{
			return RankBalanceTheme(context, themeId, Time(rankDate), Time(bonusTime), 0);
		}

		public async ETTask RankBalanceThemeTo(ExecutionContext context, int distId, int themeId, long rankDate, long bonusTime, int threshold)
		{
			// Settles one theme's ranking for a single dist. Three guards each print a message and
			// stop: the dist must exist in the cross-server config, the theme id must resolve in
			// ThemesConfigCategory, and the ranking must be a zone ranking. BalanceRank is awaited
			// only after all three pass.
			GameServerConfig config = App.Config.CrossServer.GetDist(distId);
			if (config == null)
			{
				context.Print($"指定游戏服 [{distId}] 不存在");
				return;
			}

			ThemesConfig theme = ThemesConfigCategory.Instance.Get(themeId);
			if (theme == null)
			{
				context.Print($"指定活动类型 [{themeId}] 不存在");
				return;
			}

			// Both conditions must hold, so a zone app with a non-zone rank type is refused, and
			// so is any non-zone app.
			if (!AppTypeHelper.Is(App.AppType, AppType.Zone) || !RankConfig.IsZoneRank(theme.Theme.RankType))
			{
				context.Print($"活动[{themeId}-{theme.Name}]排行结算仅支持战区结算");
				return;
			}

			await ZoneThemeComponentSystem.BalanceRank(ZoneThemeComponent.Instance, distId, themeId, rankDate, bonusTime, threshold);
			// Both times are echoed in yyyyMMddHHmmss form so the operator can check the settled
			// window.
			context.Print($"完成结算指定区组[{config.Name}-{distId}]活动排行[{theme.Id}-{theme.Name}]奖励[{FormatTime(rankDate, "yyyyMMddHHmmss")}-{FormatTime(bonusTime, "yyyyMMddHHmmss")}]");
		}

		public ETTask RankBalanceThemeTo(ExecutionContext context, int distId, int themeId, long rankDate, long bonusTime)
		{
			return RankBalanceThemeTo(context, distId, themeId, rankDate, bonusTime, 0);
		}

		public ETTask RankBalanceThemeTo(ExecutionContext context, int distId, int themeId, string rankDate, string bonusTime, int threshold)
		{
			// Same conversion as RankBalanceTheme; the four-argument string form below passes 0 as
			// the threshold.
			return RankBalanceThemeTo(context, distId, themeId, Time(rankDate), Time(bonusTime), threshold);
		}

		public ETTask RankBalanceThemeTo(ExecutionContext context, int distId, int themeId, string rankDate, string bonusTime)
		{
			return RankBalanceThemeTo(context, distId, themeId, Time(rankDate), Time(bonusTime), 0);
		}

		public async ETTask FixDestinyArenaCup(ExecutionContext context)
		{
			var zoneComponent = ZoneDestinyArenaCupComponent.Instance;
			// A null component instance stops the command before any repair; the message ties this
			// to the node not being cross-server or the component not being initialized.
			if (zoneComponent == null)
			{
				context.Print("当前服务器不在跨服节点或跨服组件未初始化");
				return;
			}
			// Progress messages from the repair reach the console through this callback.
			await ZoneDestinyArenaCupComponentSystem.FixDestinyArenaCup(zoneComponent, msg =>
			{
				context.Print(msg);
			});
		}

		/// <summary>
		/// 跳指定的引导
		/// </summary>
		public async ETTask SkipTutorial(ExecutionContext context, string guid, string tutorialId)
		{
			// Both arguments are checked before TutorialMgr is consulted, so an empty value never
			// reaches the lookup.
			if (string.IsNullOrEmpty(guid))
			{
				context.Print("guid is empty");
				return;
			}

			if (string.IsNullOrEmpty(tutorialId))
			{
				context.Print("tutorialId is empty");
				return;
			}

			if (TutorialMgr.Instance == null)
			{
				context.Print("TutorialMgr is null");
				return;
			}
			// GetTypeKey maps the string id to an integer key, and zero or a negative value is
			// treated as unknown. The key is computed once here and passed into the per-role
			// callback along with the original id.
			int tutorialKey = TutorialMgr.Instance.GetTypeKey(tutorialId);
			if (tutorialKey <= 0)
			{
				context.Print("Invalid tutorialId: " + tutorialId);
				return;
			}

			// The tutorial is validated before RUN, so an unknown id is rejected without touching
			// any role.
			await RUN(context, guid, r => { GMSkipTutorialSingle(context, r, tutorialId, tutorialKey); }, nameof(SkipTutorial));
		}

		public void Example(ExecutionContext context, string @string, long @long, int @int, bool @bool = true)
		{
			// Shows argument binding: @bool takes true when the caller leaves it out.
			context.Print($"This is a {nameof(Example)}, with args: {@string}, {@long}, {@int}, {@bool}");
		}

		public void ExampleArray(ExecutionContext context, int[] array)
		{
			context.Print("This is a ExampleArray, with args:");
			// Print is given the whole array rather than a formatted string.
			context.Print(array);
		}

		public void ExampleDData(ExecutionContext context, DData data)
		{
			context.Print("This is a ExampleDData, with args:");
			// The DData argument is printed as received.
			context.Print(data);
		}

		/// <summary>
		/// 1. 输入指定的角色名或GUid, 生成指定数量的克隆账号到指定目录,
		/// 2. 克隆的名字仿照生成
		/// </summary>
		public async ETTask CopyPlayer(ExecutionContext context, int num, string copyName, string prefix = "sa")
		{
			// Zero or negative counts are rejected before AssertG or any lookup runs.
			if (num <= 0)
			{
				context.Print("请填写数量");
				return;
			}

			AssertG();
			// accounts collects the created account names and roles the role guids;
			// BatchRoleWithDiffAccounts fills both.
			HashSet<string> accounts = new HashSet<string>();

			// 直接查询用户目标
			string guid = await NameComponentSystem.GetGuidByName(NameComponent.Instance, copyName);
			// When the name lookup returns null, copyName itself is used as a guid, so the
			// argument may be either a role name or a guid.
			if (guid == null) guid = copyName;
			var player = await PlayerComponent.Instance.GetOrLoad(guid.UID());
			if (player == null)
			{
				context.Print("Can't find role with guid " + copyName);
				return;
			}

			HashSet<string> roles = new HashSet<string>();
			// 生成一个超级账号后，需要保存到Account中
			for (int i = 0; i < 5; i++)
			{
				// 不考虑并发去重情况，因为可能本来就拿不到足够的账号了
				int remain = num - accounts.Count;
				if (remain <= 0)
				{
					break;
				}

				// Each round asks for only the shortfall: with num 10 and 7 accounts after round
				// one, round two requests 3. After five rounds the command continues with whatever
				// was obtained, even if fewer than num.
				await BatchRoleWithDiffAccounts(accounts, roles, remain, prefix);
			}

			int count = accounts.Count;
			if (count > 0)
			{
				int index = 0;
				// One name number is drawn per account. Each role copy then takes the next one,
				// giving names such as 指挥官 followed by that number.
				List<int> names = NameComponent.Instance.GetValues(count);
				// All CopyRole tasks are queued first and awaited together by task.Run. The using
				// block disposes the MultiTask afterwards.
				using (var task = MultiTask.Create())
				{
					foreach (string r in roles)
					{
						// 使用预先定义好的名字即可
						string name = $"指挥官{names[index++]}";
						task.Add(RoleSystem.CopyRole(player, r, name));
					}

					await task.Run();
				}

				// The source player loaded by GetOrLoad is handed to RecycleIfInactive once all
				// copies have finished.
				player.RecycleIfInactive(false);
			}

			if (accounts.Count > 0)
			{
				// The file is written only when at least one account was produced. It holds one
				// account per line and its name carries the current game time.
				string file = App.Options.GetAccountFile($"super_{DateMgr.Game.NowFormat}.txt", ".txt");
				await File.WriteAllTextAsync(file, string.Join('\n', accounts));
				context.Print($"成功生成{accounts.Count}个高级账号，输出路径：{file}");
			}
		}

		/// <summary>
		/// 导出竞技场或其他战斗记录
		/// </summary>
		public async ETTask ExportBattleRecord(ExecutionContext context, int battleType, long group)
		{
			AssertG();
			int type = battleType;
			// The load query receives group narrowed to int, while the per-record queries below
			// carry the full long.
			DData args = new DData("type", type, "group", (int)group);
			DData records = await BattleRecordSystem.CMD_LOAD_BATTLE_RECORD(BattleRecordComponent.Instance, args);
			// With no records the command returns silently and writes no file.
			if (records == null || records.Count <= 0)
			{
				return;
			}

			// newArgs is reused for every query; only id and power change between calls.
			DData newArgs = new DData();
			newArgs.SetInt("type", type);
			newArgs.SetLong("group", group);

			DData db = new DData();
			// Keys run 1, 2, 3… across both lists. For example, two results from p and one from t
			// give keys 1, 2 and 3.
			int dbIndex = 1;
			DData[] list;

			list = records.QueryDataArray("p");
			if (list != null)
			{
				foreach (DData dd in list)
				{
					string uid = dd.QueryString("id");
					newArgs.SetString("id", uid);
					newArgs.SetBoolean("power", true);
					DData ret = await BattleRecordSystem.CMD_QUERY_BATTLE_RECORD(BattleRecordComponent.Instance, null, newArgs);
					if (ret != null)
					{
						DData real = null;
						// A result holds the record either as nested DData under d, or as
						// serialized bytes under b, which DData.FromBytes decodes.
						if (ret.ContainsKey("d"))
						{
							real = ret.QueryData("d");
						}
						else
						{
							byte[] db_dd = ret.QueryByteArray("b");
							real = db_dd != null ? DData.FromBytes(db_dd) : null;
						}

						DData record = real?.QueryData("r");
						// The stat entry of the r sub-record is dropped from the export.
						record?.Remove("stat");

						// dbIndex advances for every non-null query result.
						db.SetData((dbIndex++).ToString(), real);
					}
				}
			}

			// Same fetch as for the p list, but with power set to false.
			list = records.QueryDataArray("t");
			if (list != null)
			{
				foreach (DData dd in list)
				{
					string uid = dd.QueryString("id");
					newArgs.SetString("id", uid);
					newArgs.SetBoolean("power", false);
					DData ret = await BattleRecordSystem.CMD_QUERY_BATTLE_RECORD(BattleRecordComponent.Instance, null, newArgs);
					if (ret != null)
					{
						DData real = null;
						if (ret.ContainsKey("d"))
						{
							real = ret.QueryData("d");
						}
						else
						{
							byte[] db_dd = ret.QueryByteArray("b");
							real = db_dd != null ? DData.FromBytes(db_dd) : null;
						}

						DData record = real?.QueryData("r");
						record?.Remove("stat");

						db.SetData((dbIndex++).ToString(), real);
					}
				}
			}

			// The Error log directory is created when missing, because the export file is placed
			// inside it.
			string logDir = App.Options.GetLogFile("Error");
			if (!Directory.Exists(logDir))
			{
				Directory.CreateDirectory(logDir);
			}

			string file = App.Options.GetLogFile($"Error/BattleRecord_{battleType}-{group}_{DateMgr.Game.NowFormat}.txt");
			// JsonText.Serialize is called with true on the collected DData, and the text is
			// written asynchronously.
			await File.WriteAllTextAsync(file, JsonText.Serialize(db, true));
			context.Print("Success export battleRecord data to " + file);
		}

		public async ETTask ExportPlayerBattleRecord(ExecutionContext context, int battleType, string logType, string guid)
		{
			AssertG();
			int type = battleType;
			// The record ids come from the player's logs of logType rather than from a battle
			// group; the guid's UID is sent as the group.
			DData playerRecords = await LogRecordComponentSystem.LoadRecordsByGuid(LogRecordComponent.Instance, guid, logType);
			if (playerRecords == null || playerRecords.Count <= 0)
			{
				return;
			}

			DData newArgs = new DData();
			newArgs.SetInt("type", type);
			newArgs.SetLong("group", guid.UID());

			DData db = new DData();
			DData data = playerRecords.QueryData("data");
			if (data != null)
			{
				// Each entry under data is a log row whose p5 field holds a battle record id. Each
				// result is stored under the log row's own key, with the row attached as baseLog.
				foreach (KeyValuePair<string, object> kv in data)
				{
					DData tempDb = kv.Value as DData;
					string uid = tempDb.QueryString("p5");
					newArgs.SetString("id", uid);
					newArgs.SetBoolean("power", false);
					DData ret = await BattleRecordSystem.CMD_QUERY_BATTLE_RECORD(BattleRecordComponent.Instance, null, newArgs);
					if (ret != null)
					{
						DData real = null;
						if (ret.ContainsKey("d"))
						{
							real = ret.QueryData("d");
						}
						else
						{
							byte[] db_dd = ret.QueryByteArray("b");
							real = db_dd != null ? DData.FromBytes(db_dd) : null;
						}

						DData record = real?.QueryData("r");
						record?.Remove("stat");
						// LadderInfo is removed along with stat in this export.
						record?.Remove("LadderInfo");
						real.SetData("baseLog", tempDb);
						db.SetData(kv.Key, real);
					}
				}
			}

			string logDir = App.Options.GetLogFile("Error");
			if (!Directory.Exists(logDir))
			{
				Directory.CreateDirectory(logDir);
			}

			// The file name combines the guid, battle type, log type and current game time.
			string file = App.Options.GetLogFile($"Error/PlayerBattleRecord_{guid}_{battleType}-{logType}_{DateMgr.Game.NowFormat}.txt");
			await File.WriteAllTextAsync(file, JsonText.Serialize(db, true));
			context.Print("Success export battleRecord data to " + file);
		}

		/// <summary>
		/// 回退道具
		/// </summary>
		public async ETTask RollbackItem(ExecutionContext context, string guid, int classId, int amount, int price = 0, int currency = 1002)
		{
			// The amount must be positive. price and currency default to 0 and 1002 and are
			// forwarded to DecItem unchanged.
			if (amount <= 0)
			{
				context.Print($"回退{guid}的{classId}道具时，输入数量不正确：{amount}");
				return;
			}

			await RUN(context, guid, r => { DecItem(context, r, classId, amount, currency, price); }, nameof(RollbackItem));
		}

		public async ETTask GiveBonus(ExecutionContext context, string guid, int classId, int amount, int magicType = 0)
		{
			// Same positive-amount check as RollbackItem. magicType defaults to 0 and goes to
			// GiveRewards.
			if (amount <= 0)
			{
				context.Print($"补偿{guid}的{classId}道具时，输入数量不正确：{amount}");
				return;
			}

			await RUN(context, guid, r => { GiveRewards(context, r, classId, amount, magicType); }, nameof(GiveBonus));
		}

		/// <summary>
		/// 扣除道具
		/// </summary>
		public async ETTask CostItem(ExecutionContext context, string guid, int classId, int amount, bool checkNum = true)
		{
			// checkNum defaults to true and is passed through to RemoveItem.
			if (amount <= 0)
			{
				context.Print($"扣除{guid}的{classId}道具时，输入数量不正确：{amount}");
				return;
			}

			await RUN(context, guid, r => { RemoveItem(context, r, classId, amount, checkNum); }, nameof(RUN));
		}

		public async ETTask FixShopLimit(ExecutionContext context, string guid, int item, int amount)
		{
			// No argument checks here; item and amount go straight to SetItem.
			await RUN(context, guid, r => { SetItem(r, item, amount); }, nameof(FixShopLimit));
		}

		public async ETTask AddDiamond(ExecutionContext context, string guid, int amount)
		{
			// The amount is not range-checked before it reaches SetDiamond.
			await RUN(context, guid, r => { SetDiamond(r, amount); }, nameof(SetDiamond));
		}

		public async ETTask FixItem(ExecutionContext context, string guid, int item, int amount)
		{
			await RUN(context, guid, r => { SetMoney(context, r, item, amount); }, nameof(SetMoney));
		}

		public async ETTask FixEmblem(ExecutionContext context, string guid, string uid)
		{
			await RUN(context, guid, r => { RemoveEmblem(r, uid); }, nameof(RemoveEmblem));
		}

		public async ETTask FixReturnGift(ExecutionContext context, string guid, int level, int voucher)
		{
			// The command runs only on app id 11; any other app returns without printing.
			if (App.AppId != 11)
			{
				return;
			}
			List<int> items = new List<int>();
			// items is a flat list of id/amount pairs. A voucher adds two pairs, the first
			// carrying ten times the voucher, so voucher 3 adds amounts 30 and 3.
			if (voucher > 0)
			{
				items.Add(1019);
				items.Add(voucher * 10);
				items.Add(1010);
				items.Add(voucher);
			}

			switch (level)
			{
				case 1:
					items.AddRange(new[] { 1201, 10, 1950, 1, 6801, 1 });
					break;
				case 2:
					items.AddRange(new[] { 1201, 15, 1951, 1, 6802, 1 });
					break;
				case 3:
					items.AddRange(new[] { 1201, 20, 1952, 1, 6803, 1 });
					break;
				case 4:
					items.AddRange(new[] { 1201, 40, 1952, 2, 6804, 1 });
					break;
				default:
					// An unknown level clears the whole list, including any voucher pairs, so no
					// mail is sent.
					items.Clear();
					break;
			}

			if (items.Count <= 0)
			{
				context.Print($"{App.AppId}-{App.DistId}找不到指定档位，发送失败: {level}");
				return;
			}

			// BonusInfo.Export turns the id/amount pairs into attachment entries. The mail is
			// marked important and posted to guid.
			DData[] bonus = BonusInfo.Export(items.ToArray(), null);
			MailComponentSystem.Post(Mail.Personal.Create("回归福利", "感谢您在游戏经历了更换发行公司后对《进击的堡垒》这款产品的不离不弃。这是您的回归福利，请查收！").SetAttach(bonus, "管理员", false).SetImportant(), guid);
			context.Print($"{App.AppId}-{App.DistId} 发送邮件成功: 档次|{level} 代金券|{voucher}");
		}

		public async ETTask FixGloryJourney(ExecutionContext context, string guid)
		{
			// Per-guid amounts come from the tab-separated fix file; a missing or empty file ends
			// the command.
			Dictionary<string, int> guidAndNum = GetFixFile(context, "Other/FixGloryJourney");
			if (guidAndNum == null || guidAndNum.Count <= 0) return;

			List<string> guids = new List<string>();
			// With a guid, only that player is mailed, and the guid must appear in the file. With
			// an empty guid, every guid in the file is mailed, but only on app id 11.
			if (!string.IsNullOrEmpty(guid))
			{
				if (!guidAndNum.ContainsKey(guid))
				{
					context.Print($"{App.AppId}-{App.DistId} {guid} 不存在修复数量");
					return;
				}

				guids.Add(guid);
			}
			else
			{
				if (App.AppId != 11)
				{
					return;
				}

				guids.AddRange(guidAndNum.Keys);
			}

			int sendNum = 0;
			for (int i = 0; i < guids.Count; i++)
			{
				string toGuid = guids[i];
				if (!guidAndNum.TryGetValue(toGuid, out int fixGettedNum))
				{
					context.Print($"{App.AppId}-{App.DistId} {guid} 不存在");
					continue;
				}

				// Each mail attaches the player's own amount from the file as the second element
				// of the id/amount pair, and its type is set to 9.
				MailComponentSystem.Post(Mail.Personal.Create("海岛奇兵奖励异常补偿", "我们已在上一次的更新中修复了海岛奇兵玩法通过自动碾压功能获取奖励异常的问题，对于此次问题带来的不便，我们深感愧疚，向您致以诚挚的歉意。\n<color=#00000000>空格</color>现针对异常期间获取的夺宝币奖励差值进行补发，并且为方便大家的兑换，我们对海岛商店部分商品的限购次数进行了提升，请及时查收兑换，感谢您的理解和支持！").SetAttach(BonusInfo.Export(new int[] { 1274, fixGettedNum }, null), "GM").SetType(9), toGuid);
				sendNum++;
			}

			context.Print($"{App.AppId}-{App.DistId} 修复海岛邮件发送成功: 总数量|{sendNum}");
		}

		public Dictionary<string, int> GetFixFile(ExecutionContext context, string filePath, int fromLine = 1)
		{
			// Parses key<tab>number lines into a dictionary. Empty lines are dropped during the
			// split, and reading starts at index fromLine, so the default of 1 skips the first
			// non-empty line. Content with one line or fewer returns an empty result. A repeated
			// key keeps its last value. Malformed lines are printed and skipped, and any exception
			// is printed, returning whatever was parsed so far.
			Dictionary<string, int> guidAndNum = new Dictionary<string, int>();
			try
			{
				context.Print("开始读取修复文件: " + filePath);

				string content = ConfigHelper.GetText(filePath, ".txt");
				if (string.IsNullOrEmpty(content))
				{
					context.Print("读取文件为空: " + filePath);
					return guidAndNum;
				}

				string[] lines = content.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (lines.Length <= 1)
				{
					context.Print("文件没有数据行: " + filePath);
					return guidAndNum;
				}

				for (int i = fromLine; i < lines.Length; i++)
				{
					string line = lines[i].Trim();
					if (string.IsNullOrEmpty(line)) continue;

					string[] parts = line.Split('\t');
					if (parts.Length < 2)
					{
						// i + 1 counts only non-empty lines, so it can differ from the raw line
						// number in the file.
						context.Print($"第{i + 1}行格式不正确，要以tab隔开: {line}");
						continue;
					}

					// Only the second column is parsed; any extra tab-separated columns are
					// ignored.
					if (int.TryParse(parts[1].Trim(), out int balance))
					{
						guidAndNum[parts[0].Trim()] = balance;
					}
					else
					{
						context.Print($"第{i + 1}行数据解析失败: {line}");
					}
				}

				context.Print($"成功解析文件，共{guidAndNum.Count}条数据");
			}
			catch (System.Exception ex)
			{
				context.Print($"下载或解析文件异常: {ex}");
			}

			return guidAndNum;
		}

		/// <summary>
		/// 修复合区后刀塔大乱斗问题
		/// </summary>
		public async ETTask FixMergeBigWatermelonRunState(ExecutionContext context, string guid, int themeId = 3206)
		{
			await RUN(context, guid, role => { FixMergeBigWatermelon(context, role, themeId); }, nameof(FixMergeBigWatermelonRunState));
		}

		public async ETTask FixMergeBigWatermelonFailedBalance(
			ExecutionContext context, 
			string guid, 
			int refundPropBuyTimes = -1, 
			int themeId = 3206,
			bool restoreJoinTimes = true)
		{
			// The accepted range runs from -1 to twice the purchase limit; a limit of 5 allows -1
			// through 10.
			int maxTimes = ThemeComponentSystem.GetMergeBigWatermelonPropBuyLimit()*2;
			if (refundPropBuyTimes < -1 || refundPropBuyTimes > maxTimes)
			{
				context.Print($"Invalid MergeBigWatermelon refundPropBuyTimes: {refundPropBuyTimes}");
				return;
			}
			
			await RUN(context, guid, role => { FixMergeBigWatermelonFailedBalance(context, role, refundPropBuyTimes, themeId, restoreJoinTimes); }, nameof(FixMergeBigWatermelonFailedBalance));
		}

		public void FixChatShare(ExecutionContext context)
		{
			// Each share chat type is cleared under the first argument 1, then one more pair, (3,
			// 13), is cleared separately.
			HashSet<int> shareType = ChatType.GetShareType();
			foreach (int type in shareType)
			{
				ClearChatType(context, 1, type);
			}
			ClearChatType(context, 3, 13);
		}

		public void FixLegionBargain(ExecutionContext context)
		{
			// For every legion, the gift id is re-rolled from that level's config map. A result of
			// 0 becomes 1 and is logged as an error. The buy cost then comes from the chosen
			// config, and the bargain data is reset to empty.
			Legion[] legions = LegionSystem.GetAll(LegionComponent.Instance);
			foreach (var legion in legions)
			{
				Dictionary<int, int> configs = LegionBargainConfigCategory.Instance.GetKeysByLevel(legion.Level);
				legion.BargainInfo.GiftId = RandomX.I.Select(configs);
				if (legion.BargainInfo.GiftId == 0)
				{
					legion.BargainInfo.GiftId = 1;
					Log.Error($"随机错误id，等级{legion.Level}");
				}

				LegionBargainConfig config = LegionBargainConfigCategory.Instance.Get(legion.BargainInfo.GiftId);
				legion.BargainInfo.BuyCost = config.Price;
				if (legion.BargainInfo.BargainData == null)
				{
					legion.BargainInfo.BargainData = new DData();
				}
				else
				{
					legion.BargainInfo.BargainData.Clear();
					legion.BargainInfo.BargainData = legion.BargainInfo.BargainData;
				}
			}
			context.Print($"{App.AppId}-{App.DistId} 修复军团游商成功");
		}

		public void DebugWildData(ExecutionContext context)
		{
			// Prints each legion guid followed by its weekly members, one per line; legions with
			// none are skipped.
			foreach (Legion legion in LegionComponent.Instance.Legions.Values)
			{
				if (legion.LegionWildRoarInfo.WeeklyMembers != null && legion.LegionWildRoarInfo.WeeklyMembers.Count > 0)
				{
					string info = string.Empty;
					foreach (string member in legion.LegionWildRoarInfo.WeeklyMembers)
					{
						info += member + "\n";
					}
					context.Print(legion.Guid + "-" + info);
				}
			}
		}

		/// <summary>
		/// 修复神装 24级的无属性问题
		/// </summary>
		public async ETTask FixHolyEquip(ExecutionContext context, string guid, string eqUid)
		{
			// Removes the equipment that matches eqUid on the role RUN supplies.
			await RUN(context, guid, r => { RemoveGodEquipByUID(context, r, eqUid); }, nameof(RemoveGodEquipByUID));
		}

		public async ETTask FixHolyEquip2(ExecutionContext context, string guid, int classId)
		{
			// Same removal as FixHolyEquip, but selected by class id instead of uid.
			await RUN(context, guid, r => { RemoveGodEquipByClassId(context, r, classId); }, nameof(RemoveGodEquipByClassId));
		}

		public async ETTask FixLegionReplica(ExecutionContext context, string guid)
		{
			// The cached replica is removed first, so GetReplicaAsync must fetch it again. A
			// non-null result is reported as a successful sync.
			LegionSystem.RemoveReplica(LegionComponent.Instance, guid);
			if (await LegionSystem.GetReplicaAsync(LegionComponent.Instance, guid) is { } replica)
			{
				context.Print($"{App.AppId}-{App.DistId} 军团修复同步成功{replica.Guid},{replica.Name}");
			}
			else
			{
				context.Print($"{App.AppId}-{App.DistId} 军团修复同步失败{guid}");
			}
		}

		/// <summary>
		/// 强行提交日充英雄奖励次数。
		/// </summary>
		public async ETTask FixRoleDailyChargeHero(ExecutionContext context, string guid, int classId)
		{
			// classId is forwarded to CostUnit for the role RUN supplies.
			await RUN(context, guid, r => { CostUnit(context, r, classId); }, nameof(FixRoleDailyChargeHero));
		}

		/// <summary>
		/// 给指定玩家的某个聚灵魂石增加槽位
		/// </summary>
		public async ETTask FixRoleEmblem(ExecutionContext context, string guid, string iid, int lSkill, int rSkill)
		{
			await RUN(context, guid, r => { ReplaceEmblemSkill(context, r, iid, lSkill, rSkill); }, nameof(FixRoleEmblem));
		}

		public async ETTask FixRoleEmblem2(ExecutionContext context, string guid, string iid, int lSkill, int lLevel, int rSkill, int rLevel)
		{
			// Unlike FixRoleEmblem, this variant also passes a level for each of the two skills.
			await RUN(context, guid, r => { ReplaceEmblemSkillR(context, r, iid, lSkill, lLevel, rSkill, rLevel); }, nameof(FixRoleEmblem2));
		}

		/// <summary>
		/// 修复神装，将from的改成to
		/// </summary>
		public async ETTask FixThrone(ExecutionContext context, string guid, int from, int to)
		{
			// from and to are passed unchanged to fix.
			await RUN(context, guid, r => { fix(context, r, from, to); }, nameof(fix));
		}

		/// <summary>
		/// 刷新密林挑战 并且把自己的数据传到新服
		/// </summary>
		public async ETTask RefreshMaze(ExecutionContext context, string guid)
		{
			// ResetMazeInfo receives the role first and the context second.
			await RUN(context, guid, r => ResetMazeInfo(r, context), nameof(ResetMazeInfo));
		}

		/// <summary>
		/// 修复错误的符文数据
		/// </summary>
		public async ETTask FixRoleErrorEmblem(ExecutionContext context, string guid)
		{
			await RUN(context, guid, r => { fixEmblemError(context, r); }, nameof(FixRoleErrorEmblem));
		}

		/// <summary>
		/// 修复重复符文
		/// </summary>
		public async ETTask FixRoleRepeatEmblem(ExecutionContext context, string guid)
		{
			await RUN(context, guid, r => { fixDuplicateEmblemSlots(context, r); }, nameof(FixRoleRepeatEmblem));
		}

		/// <summary>
		/// 修复空符文
		/// </summary>
		public async ETTask FixRoleEmptyEmblem(ExecutionContext context, string guid)
		{
			await RUN(context, guid, r => { fixMissingUnitEmblemOwners(context, r); }, nameof(FixRoleEmptyEmblem));
		}

		public async ETTask FixLegionCupRecords(ExecutionContext context)
		{
			context.Print($"[{App.Name}-{App.DistId}] 开始清空所有军团争霸的战斗记录");
			var count = 0;
			var total = 0;
			// For each legion guid, the m:p20 key is deleted. The m:ver key is deleted only when
			// that first removal reports success, and count tracks those successes out of total.
			if (await NameComponentSystem.GetAllLegionGuids(NameComponent.Instance) is {} temp)
			{
				total = temp.Length;
				foreach (string guid in temp)
				{
					var result = await Redis.USER.RemoveKeyAsync(RedisConst.GenerateKey(guid, "m:p20"));
					if (result)
					{
						count++;
						await Redis.USER.RemoveKeyAsync(RedisConst.GenerateKey(guid, "m:ver"));
					}
				}
			}
			context.Print($"[{App.Name}-{App.DistId}] 完成清空所有军团争霸的战斗记录({count}/{total})");
		}
		
		public async ETTask FixZoneCupRecords(ExecutionContext context)
		{
			context.Print($"[{App.Name}-{App.DistId}] 开始修复所有跨服争霸的战斗记录");
			var count = 0;
			var total = 0;
			// CleanupAsync runs for the p19 log type on each role guid in turn; count is the
			// number of guids for which it returned true.
			if (await NameComponentSystem.GetAllRoleGuids(NameComponent.Instance) is {} temp)
			{
				total = temp.Length;
				foreach (string guid in temp)
				{
					var result = await LogRecordComponentSystem.CleanupAsync(LogRecordComponent.Instance, "p19", guid);
					if (result)
					{
						count++;
					}
				}
			}
			context.Print($"[{App.Name}-{App.DistId}] 完成修复所有跨服争霸的战斗记录({count}/{total})");
		}

		public void EnableHiveChatApi(ExecutionContext context)
		{
			// A null HiveDataComponent stops the command before the chat APIs are initialized.
			if (HiveDataComponent.Instance == null)
			{
				context.Print("聊天组件不存在");
				return;
			}
			HA.InitializeChatApis(HiveDataComponent.Instance);
			context.Print($"[{App.Name}-{App.DistId}] 开启聊天API成功");
		}

		public void DebugLegionCup(ExecutionContext context)
		{
			if(ZoneLegionCupComponent.Instance == null)
			{
				context.Print("军团杯组件不存在");
				return;
			}
			foreach (ZoneLegionCupMember member in ZoneLegionCupComponent.Instance.Data.Members.Values)
			{
				// A null MaxMemberWinTimes counts as zero, so only members with entries are
				// printed, with their team lists joined by commas.
				if((member.MaxMemberWinTimes?.Count ?? 0) > 0)
				{
					context.Print($"guid:{member.Guid}   killData:{member.MaxMemberWinTimes.ToString()}   成员列表：{string.Join(",", member.TeamList)}");
					
				}
			}
		}
	}
}
