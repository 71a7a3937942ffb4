/*
 * Runs area theme activities on a TimeScheduler and carries out the lucky-code draw. The base
 * handler copies identity and mail texts from ThemesConfig, then Start calls OnInitialized,
 * configures the scheduler, wires its start, end and step events to virtual hooks and runs the
 * reload hook when init events are skipped. The domain handler holds an AreaThemeServiceProxy,
 * forwards ranking calls to it under a fixed serve id and its own ID, and loads typed data by ID.
 * The lucky-code handler steps a ChainTimer through exchange, prize and display states, issuing
 * numbered codes, drawing and mailing winners and answering display and board commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
	public abstract class AAreaThemeDomainHandler : AAreaThemeHandler
	{
		/// <summary>
		/// Every forwarded ranking call passes this value first, followed by the handler's ID, so
		/// all domain themes share one serve id and are told apart only by ID.
		/// </summary>
		private const int ThemeServe = 2999;

		/// <summary>
		/// Set only by the two-argument Initialize; the ranking wrappers and the generic subclass's
		/// data access both dereference it, so that overload must run before Start or any ranking
		/// call.
		/// </summary>
		protected AreaThemeServiceProxy Service;

		public void Initialize(AreaThemeServiceProxy service, ThemesConfig config)
		{
			Service = service;
			Initialize(config);
		}

		#region ****************域玩法管理器****************

		/// <summary>
		/// Each wrapper below adds only the serve id and ID; defaults of 0 for rankDate and
		/// joinTime reach the proxy unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void TryInsert(string guid, long score, long rankDate = 0, long joinTime = 0)
		{
			Service.TryInsert(ThemeServe, ID, guid, score, rankDate, joinTime);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<bool> TryInsertAsync(string guid, long score, long rankDate = 0, long joinTime = 0)
		{
			return Service.TryInsertAsync(ThemeServe, ID, guid, score, rankDate, joinTime);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void TryInsert(Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
		{
			Service.TryInsert(ThemeServe, ID, scores, rankDate, joinTime);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<bool> TryInsertAsync(Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
		{
			return Service.TryInsertAsync(ThemeServe, ID, scores, rankDate, joinTime);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Delete(string guid, long rankDate = 0)
		{
			Service.Delete(ThemeServe, ID, guid, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<bool> DeleteAsync(string guid, long rankDate = 0)
		{
			return Service.DeleteAsync(ThemeServe, ID, guid, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Drop(long rankDate = 0)
		{
			Service.Drop(ThemeServe, ID, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<bool> DropAsync(long rankDate = 0)
		{
			return Service.DropAsync(ThemeServe, ID, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<int> CountAsync(long rankDate = 0)
		{
			return Service.CountAsync(ThemeServe, ID, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<IRankEntry> QueryAsync(string guid, long rankDate = 0, bool withMember = false)
		{
			return Service.QueryAsync(ThemeServe, ID, guid, rankDate, withMember);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<IRankEntry> QueryAsync(int rank, long rankDate = 0, bool withMember = false)
		{
			return Service.QueryAsync(ThemeServe, ID, rank, rankDate, withMember);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<int> QueryIndexAsync(string guid, long rankDate = 0)
		{
			return Service.QueryIndexAsync(ThemeServe, ID, guid, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<RankRecord[]> QueryRecordsAsync(int from, int count, long rankDate = 0)
		{
			return Service.QueryRecordsAsync(ThemeServe, ID, from, count, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<RankRecord[]> QueryTopRecordsAsync(int count, long rankDate = 0)
		{
			return Service.QueryTopRecordsAsync(ThemeServe, ID, count, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<RankMember[]> QueryMembersAsync(int from, int count, long rankDate = 0)
		{
			return Service.QueryMembersAsync(ThemeServe, ID, from, count, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<RankMember[]> QueryTopMembersAsync(int count, long rankDate = 0)
		{
			return Service.QueryTopMembersAsync(ThemeServe, ID, count, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<IEnumerable<IRankEntry>> QueryRecordsAroundAsync(string guid, int above, int below, long rankDate = 0)
		{
			return Service.QueryRecordsAroundAsync(ThemeServe, ID, guid, above, below, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask<IEnumerable<IRankEntry>> QueryMembersAroundAsync(string guid, int above, int below, long rankDate = 0)
		{
			return Service.QueryMembersAroundAsync(ThemeServe, ID, guid, above, below, rankDate);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ETTask BalanceRankAsync(long rankDate, long time, int balanceType = 0)
		{
			return Service.BalanceRankAsync(ThemeServe, ID, rankDate, time, balanceType);
		}

		#endregion ****************域玩法管理器****************
	}

	/// <summary>
	/// Data-owning themes: OnInitialized fetches T by ID, and both scheduling and every start event
	/// call StartTimer, which does nothing unless a subclass overrides it.
	/// </summary>
	public abstract class AAreaThemeDomainHandler<T> : AAreaThemeDomainHandler where T : AreaGameplayDomain, new()
	{
		// **************************************************************** //

		public T Domain { get; protected set; }

		protected override void OnInitialized()
		{
			// Reads the typed data stored under ID; LoadAsync loads the same type under the same
			// ID.
			Domain = Service.GetData<T>(ID);
		}

		public override ETTask LoadAsync()
		{
			return Service.LoadDataAsync<T>(ID);
		}

		// **************************************************************** //

		public override void Reset()
		{
			// Domain data is cleared before the base reset runs OnReset and resets the scheduler;
			// Domain is still null if Start never ran.
			Domain?.Clear();
			base.Reset();
		}

		// **************************************************************** //

		protected override void OnScheduled(bool runInitEvent)
		{
			StartTimer();
		}

		protected override void OnStart(TimeScheduler scheduler)
		{
			StartTimer();
		}

		protected virtual void StartTimer() { }
	}

	/// <summary>
	/// Initialize must run before Start, and Start before IsOpening, because IsOpening and the
	/// hooks rely on Config and the Scheduler that Start creates.
	/// </summary>
	public abstract class AAreaThemeHandler : IAreaThemeHandler
	{
		// **************************************************************** //

		public ThemesConfig Config;
		protected string MailTitle { get; set; }
		protected string MailContent { get; set; }

		// **************************************************************** //

		public override bool IsOpening()
		{
			return Scheduler.IsOpening && !Config.Disable;
		}

		/// <summary>
		/// Copies identity from the config; Index becomes the decimal text of ID, and Name selects
		/// the mail title and content.
		/// </summary>
		public void Initialize(ThemesConfig config)
		{
			Config = config;
			ID = config.Id;
			Name = config.GetName();
			ThemeId = config.ThemeId;
			Index = ID.ToString();
			MailTitle = ActivitiesConfig.GetMailTitle(Name);
			MailContent = ActivitiesConfig.GetMailContent(Name);
		}

		protected virtual void OnInitialized()
		{
			// Throws so that only the two intermediate bases, which override this, are usable; a
			// direct subclass fails as soon as Start is called.
			throw new NotSupportedException("不要直接继承该类，管理器拥有数据并且由自己管理活动生命周期的请继承AAreaThemeDomainHandler，管理器仅用于开启其它玩法模块的请继承AAreaThemeControlHandler");
		}

		public override void Start(bool runInitEvent)
		{
			// Runs before the scheduler is created, so an override cannot read Scheduler yet.
			OnInitialized();

			Scheduler = TimeScheduler.Create(Name);

			// Open types 1 and 2 only log an error, and the scheduler is then started with no time
			// settings; every other value configures a timed window from the config.
			switch (Config.OpenType)
			{
				case 1:
				case 2:
					Log.Error($"不支持活动开启类型：{Config.OpenType}");
					break;
				default:
					{
						var startTime = Config.StartTime;
						// A start time of 0 means the start of the current game day.
						if (startTime == 0) startTime = DateMgr.Game.GetDayStartTime();
						Scheduler.SetTime(startTime, Config.EndTime)
							.SetDuration(Config.Duration, Config.DurationUnit)
							.SetInterval(Config.Interval, Config.IntervalUnit)
							.SetStep(Config.GetStep(), Config.GetStepUnit())
							.SetLoops(Config.Loops);
					}
					break;
			}

			// Hooks are attached before Start(runInitEvent); OnScheduled then lets data-owning
			// subclasses start their own timers.
			Scheduler.AddStartEvent(OnStartEvent)
			.AddEndEvent(OnStopEvent)
			.AddStepEvent(OnStepEvent)
			.Start(runInitEvent);
			OnScheduled(runInitEvent);

			// When init events are skipped, the reload hook runs once instead so subclasses can
			// restore their state.
			if (!runInitEvent)
			{
				OnReloadEvent(Scheduler);
			}
		}

		protected virtual void OnScheduled(bool runInitEvent) { }

		public override async ETTask LoadAsync()
		{

		}

		// **************************************************************** //

		public override void Reset()
		{
			// OnReset runs before the scheduler's own reset and receives Scheduler even when it is
			// null.
			OnReset(Scheduler);
			Scheduler?.Reset();
			Log.EventYellow($"重置主题活动({Name}/{ID}) ！！");
		}

		// **************************************************************** //

		protected virtual void OnStart(TimeScheduler scheduler) { }

		protected virtual void OnReload(TimeScheduler scheduler) { }

		protected virtual void OnStop(TimeScheduler scheduler) { }

		protected virtual void OnStep(TimeScheduler scheduler) { }

		protected virtual void OnReset(TimeScheduler scheduler) { }

		// **************************************************************** //
		// **************************************************************** //

		private void OnStartEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[A{scheduler.StartTimeDesc}] 主题活动({Name}/{ID}) 开启！！");
			OnStart(scheduler);
		}

		private void OnReloadEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[A{scheduler.StartTimeDesc}] 主题活动({Name}/{ID}) 重载！！");
			OnReload(scheduler);
		}

		private void OnStopEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[A{scheduler.StartTimeDesc}] 主题活动({Name}/{ID}) 结束！！");
			OnStop(scheduler);
		}

		private void OnStepEvent(TimeScheduler scheduler)
		{
			Log.EventBlue($"[A{scheduler.StartTimeDesc}] 主题活动({Name}/{ID}) 更新！！");
			OnStep(scheduler);
		}
	}

	#region ****************主题管理器****************

	/// <summary>
	/// 阵营战管理器
	/// </summary>
	public class ATheme_CampWar : AAreaThemeServiceHandler<AreaCampWarServiceProxy> { }

	/// <summary>
	/// 神陨之境管理器
	/// </summary>
	public class ATheme_GodFall : AAreaThemeServiceHandler<AreaGodFallServiceProxy> { }

	/// <summary>
	/// 幸运码管理器
	/// </summary>
	public class ATheme_LuckyCode : AAreaThemeDomainHandler<AreaLuckyCode>
	{
		/// <summary>
		/// Lucky-code states within one ChainTimer stage, read with ThemeLuckyCodeState.GetState:
		/// exchange issues codes, prize draws winners and display mails bonuses and publishes the
		/// board.
		/// </summary>
		private const int StateExchange = 1;
		private const int StatePrize = 2;
		private const int StateDisplay = 3;

		/// <summary>
		/// Rebuilt by StartTimer; the command handlers read its State, so StartTimer must have run
		/// before any command arrives.
		/// </summary>
		private ChainTimer m_Timer;

		protected override void OnDispose()
		{
			m_Timer?.Dispose();
			m_Timer = null;
		}

		protected override void StartTimer()
		{
			var profile = Domain.Profile;
			var version = profile.Version;
			// Data from another cycle is dropped: version 0 means none has been recorded yet, and
			// any other version that differs from StartTime clears the domain.
			if (version > 0 && version != StartTime) Domain.Clear();
			m_Timer?.Dispose();
			m_Timer = ThemeLuckyCodeConfig.CreateTimer(Config, StartTime);
			// The new timer resumes from the saved version and state, so a restart continues the
			// stage in progress.
			m_Timer.SetHandler(OnTimer).Start(profile.Version, profile.State);
		}

		private void OnTimer(ChainTimer timer)
		{
			// Stage 0 holds no draw and only records the timer's start time as the version that
			// StartTimer later compares.
			var stage = ThemeLuckyCodeState.GetStage(timer.State);
			if (stage > 0)
			{
				var state = ThemeLuckyCodeState.GetState(timer.State);
				switch (state)
				{
					case StateExchange:
						// A new exchange resets the counter, so codes are numbered from 1 again,
						// and it drops the previous table and prize.
						Domain.Profile.IdGenerator = 0;
						Domain.Table.Clear();
						Domain.Prize.Clear();
						Log.EventYellow($"主题活动({Name}/{ID}) 第{stage}期开启兑换");
						break;
					case StatePrize:
						Domain.Prize.Clear();
						var totalCount = Domain.Profile.IdGenerator;
						if (totalCount > 0)
						{
							var indexes = new int[totalCount];
							for (int i = 0; i < totalCount; i++)
							{
								indexes[i] = i + 1;
							}

							var limits = CommonConfig.LuckyCodePrizes;
							var rankCount = limits.Sum();

							// Partial Fisher–Yates shuffle: only the first guarantee slots are
							// randomized, twice the prize count so that Select has spare codes to
							// swap in. With limits summing to 10, 50 codes shuffle 20 slots and 8
							// codes shuffle all 8.
							var guarantee = Math.Min(rankCount * 2, totalCount);
							for (int i = 0; i < guarantee; i++)
							{
								var selected = RandomX.I.Next(i, totalCount);
								var temp = indexes[i];
								indexes[i] = indexes[selected];
								indexes[selected] = temp;
							}

							int seek = 0;
							var prize = Domain.Prize;
							var tables = Domain.Table;
							// The first rankCount shuffled codes are the provisional winners, or
							// all codes if fewer were issued; indexes keeps the full order with
							// the spares after them.
							var codes = indexes.Take(rankCount).ToArray();
							var roles = new string[codes.Length];
							// Tiers are filled in order, and a later tier is tried only while
							// codes remain past the running offset. With 5 codes and limits
							// 1,2,3,4: seek goes 0, 1, 3, 6, so tiers 0, 1 and 2 are filled.
							int next = limits[0];
							Select(tables, indexes, codes, roles, seek, next);
							seek += next;
							if (seek < totalCount)
							{
								next = limits[1];
								Select(tables, indexes, codes, roles, seek, next);
								seek += next;
								if (seek < totalCount)
								{
									next = limits[2];
									Select(tables, indexes, codes, roles, seek, next);
									seek += next;
									if (seek < totalCount)
									{
										next = limits[3];
										Select(tables, indexes, codes, roles, seek, next);
									}
								}
							}

							// Roles and codes are stored together; the display state mails winners
							// only when Roles is set.
							prize.Roles = roles;
							prize.Codes = codes;
							Log.EventYellow($"主题活动({Name}/{ID}) 第{stage}期获奖号码：{string.Join(',', codes)}");
						}
						Log.EventYellow($"主题活动({Name}/{ID}) 第{stage}期完成结算");
						break;
					case StateDisplay:
						{
							var prize = Domain.Prize;
							if (prize.Roles != null)
							{
								// The draw is archived under its stage before mailing, so board
								// queries still find it after the next exchange clears the prize.
								Domain.Board.SetCodes(stage, prize.Codes);
								Domain.Board.SetRoles(stage, prize.Roles);
								var seek = 0;
								var time = timer.GetNodeTime();
								// The table is picked by the time of this stage's prepare state
								// and is used only to format the logged codes.
								var ciphertext = ThemeLuckyCodeConfig.GetTable(timer.GetStateTime(ThemeLuckyCodeState.GetPrepareState(stage)));
								// Tiers 0 to 3 are mailed in order and share seek, which ends at
								// the number of winners mailed.
								SendBonus(prize, ciphertext, stage, time, 0, ref seek);
								SendBonus(prize, ciphertext, stage, time, 1, ref seek);
								SendBonus(prize, ciphertext, stage, time, 2, ref seek);
								SendBonus(prize, ciphertext, stage, time, 3, ref seek);
								// When more codes were issued than winners mailed, each role found
								// in the table gets a mail from rank-bonus row 5, scaled by how
								// many codes it holds.
								if (seek < Domain.Profile.IdGenerator)
								{
									var minimum = Config.GetCategory2<RankBonusConfigCategory>()?.GetRankBonus(5);
									if (minimum != null)
									{
										int index = 0;
										var overall = new Dictionary<string, int>();
										while (true)
										{
											// Rows are read until GetRow returns null, and empty
											// role slots are skipped.
											var row = Domain.Table.GetRow(index++);
											if (row == null) break;
											foreach (var role in row)
											{
												if(!string.IsNullOrEmpty(role)) overall.AddValue(role, 1);
											}
										}

										var payment = minimum.GetFirstBonus();
										foreach (var pair in overall)
										{
											var text = App.ToLocalize("Mail_LuckyCodeJoinContent", stage, Name, pair.Value);
											// For example, a role holding 3 codes with a
											// first-bonus amount of 10 receives 30 of that item.
											var total = BonusInfo.Build(payment.ClassId, payment.Amount * pair.Value);
											var mail = Mail.Personal.Create(MailTitle, text).SetAttach(total, Name, true).SetSendTime(time);
											MailComponentSystem.Post(mail, pair.Key);
										}
									}
								}
							}
							// The table is cleared whether or not there were winners.
							Domain.Table.Clear();
							Log.EventYellow($"主题活动({Name}/{ID}) 第{stage}期进行展示");
						}
						break;
				}
			}
			else
			{
				Domain.Profile.Version = timer.StartTime;
			}

			// Saved after every tick so StartTimer can resume from this state.
			Domain.Profile.State = timer.State;
		}

		/// <summary>
		/// Builds members with the tier as Rank and the code as Score, walking tiers in the same
		/// order SendBonus used, then fills display fields from each Guid's figure data.
		/// </summary>
		private async ETTask<RankMember[]> ResolveAsync(string[] roles, int[] codes)
		{
			int num = roles.Length, key = 0;
			var members = new RankMember[num];
			var limits = CommonConfig.LuckyCodePrizes;
			FillMembers(members, roles, codes, 0, limits[0], ref key);
			FillMembers(members, roles, codes, 1, limits[1], ref key);
			FillMembers(members, roles, codes, 2, limits[2], ref key);
			FillMembers(members, roles, codes, 3, limits[3], ref key);
			await Api.Figure.ResolveAsync(members, v => v.Guid, (member, figure) =>
			{
				member.Name = figure.QueryString("n");
				member.Icon = figure.QueryInt("ic");
				member.Frame = figure.QueryLong("hf");
				member.Title = figure.QueryLong("tl");
				member.Power = figure.QueryLong("mpw");
				member.Dist = figure.QueryInt("dist");
			});
			return members;
		}

		private static void FillMembers(RankMember[] members, string[] roles, int[] codes, int rank, int count, ref int seek)
		{
			int num = members.Length;
			// roles never holds more than the four limits combined, so the four calls fill every
			// slot.
			while (seek < num && count-- > 0)
			{
				int index = seek++;
				members[index] = new RankMember { Rank = rank, Guid = roles[index], Score = codes[index] };
			}
		}

		/// <summary>
		/// Fills roles for prize slots from to from+count. A per-call set tracks owners within the
		/// tier; when a slot's owner already appears and spares remain past the tier, the first
		/// spare code with a new owner is swapped in, in both arrays. Once spares run out, later
		/// slots keep their code even if the owner repeats. Tracking restarts on each call, so one
		/// role can win in several tiers.
		/// </summary>
		private static void Select(AreaLuckyCodeTable table, int[] codes, int[] prizes, string[] roles, int from, int count)
		{
			int num = codes.Length, flag = Math.Min(from + count, num), alter = flag;
			var repeat = new HashSet<string>(flag - from);
			for (int i = from; i < flag; i++)
			{
				int prize = prizes[i];
				if (alter < num)
				{
					var uid = table.GetRole(prize);
					if (repeat.Contains(uid))
					{
						while (alter < num)
						{
							var seek = alter++;
							var code = codes[seek];
							var other = table.GetRole(code);
							if (!repeat.Contains(other))
							{
								codes[i] = code;
								codes[seek] = prize;
								prizes[i] = code;
								// Spares past the winner list exist only in codes, so the mirror
								// write into prizes is bounded by its length.
								if (seek < prizes.Length) prizes[seek] = prize;
								prize = code;
								uid = other;
								break;
							}
						}
					}
					repeat.Add(uid);
				}
				roles[i] = table.Take(prize);
			}
		}

		private void SendBonus(AreaLuckyCodePrize prize, char[] ciphertext, int stage, long time, int rank, ref int seek)
		{
			var config = Config.GetCategory2<RankBonusConfigCategory>();
			if (config != null)
			{
				var codes = Domain.Prize.Codes;
				var roles = Domain.Prize.Roles;
				// Rank-bonus rows are numbered from 1, so tier 0 reads row 1.
				var bonus = config.GetRankBonus(rank + 1);
				// The tier's configured count caps the loop, and roles may be shorter when fewer
				// codes were issued.
				int num = roles.Length, limit = CommonConfig.LuckyCodePrizes[rank];
				while (seek < num && limit-- > 0)
				{
					int index = seek++;
					var code = codes[index];
					var uid = roles[index];
					var ctxt = ThemeLuckyCodeConfig.Format(ciphertext, code);
					var mail = Mail.Personal.Create(MailTitle, App.ToLocalize("Mail_LuckyCodeRankContent", stage, Name, $"CLCRank_{rank}"), null).SetAttach(bonus.GetBonusList(), Name, true).SetSendTime(time);
					MailComponentSystem.Post(mail, uid);
					Log.EventYellow($"主题活动({Name}/{ID}) 第{stage}期获得{rank}档奖励玩家：{uid}-{code}-{ctxt}");
				}
			}
		}

		public DData CMD_G2AS_AREA_LUCKY_CODE_EXCHANGE(DData args)
		{
			// Codes are issued only in the exchange state. The counter is incremented before use,
			// so the first code is 1 and every call gets a new number.
			if (ThemeLuckyCodeState.GetState(m_Timer.State) != StateExchange)
			{
				return ResponseUtil.CommonError("Theme_LuckyCode_Expired");
			}

			// The role arrives as a long and is converted to the guid string that the table
			// stores.
			var guid = RadixHelper.UID(args.QueryLong("role"));
			var profile = Domain.Profile;
			var number = ++profile.IdGenerator;
			Domain.Table.AddRole(number, guid);
			return new DData("value", number);
		}

		public async ETTask<DData> CMD_G2AS_AREA_LUCKY_CODE_DISPLAY(DData args)
		{
			if (ThemeLuckyCodeState.GetState(m_Timer.State) != StateDisplay)
			{
				return ResponseUtil.CommonError("");
			}

			var codes = Domain.Prize.Codes;
			var roles = Domain.Prize.Roles;
			// Codes are null when no prize was drawn, and the reply is then plain success.
			if (codes != null)
			{
				return new DData("list", await ResolveAsync(roles, codes));
			}

			return ResponseUtil.Success;
		}

		public async ETTask<DData> CMD_G2AS_AREA_LUCKY_CODE_BOARD(DData args)
		{
			// Any archived stage can be queried; a stage with no board entry returns plain
			// success.
			var stage = args.QueryInt("round");
			var roles = Domain.Board.GetRoles(stage);
			if (roles != null)
			{
				var codes = Domain.Board.GetCodes(stage);
				return new DData("list", await ResolveAsync(roles, codes));
			}

			return ResponseUtil.Success;
		}
	}

	#endregion ****************主题管理器****************
}
