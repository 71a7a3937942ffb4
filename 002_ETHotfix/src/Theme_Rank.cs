/*
 * Ranks players for a theme and pays rank rewards by mail at balance. TryInsertAsync writes a
 * score only while CheckRule holds: RankType above 0 and the theme open. Every rank call is keyed
 * by RankType, theme ID and a rank date that falls back to RankDate, the StartTime set on
 * scheduling and start. DoBalance hands a zone rank to the zone server, and only the zone's first
 * server does so. Otherwise it pages the local records 100 at a time and mails each rank its
 * bonus.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 带排行的主题：活动结束前 BalanceTime 秒结算排行，按名次以邮件发放排行奖励（主题的 Config2：RankBonusConfigCategory）。
	/// 战区排行由战区服结算（本战区第一个结算的服通知战区服，战区服再让各服发奖：CMD_CS2G_THEME_RANK_BALANCE）
	/// </summary>
	public class Theme_Rank : Theme_Balance, IThemeRankHandler
	{
		/// <summary>
		/// 结算时每次查询的排行记录数
		/// </summary>
		protected const int PER_QUERY_COUNT = 100;

		/// <summary>
		/// Stays 0 until OnScheduled or OnStart runs, so rank calls before then pass 0 as the date.
		/// </summary>
		protected long m_RankDate;

		public int RankType => Config.RankType;

		/// <summary>
		/// 本期排行的日期（默认为本期开始时间）
		/// </summary>
		public long RankDate => m_RankDate;

		public virtual bool Support => RankType > 0;

		public virtual int Stage => GetStep();

		/// <summary>
		/// 是否记入排行
		/// </summary>
		public virtual bool CheckRule()
		{
			return Support && IsOpening();
		}

		/// <summary>
		/// 0 为本期排行的日期
		/// </summary>
		public virtual long GetRankDate(long rankDate)
		{
			return rankDate > 0 ? rankDate : RankDate;
		}

		/// <summary>
		/// 接收任务进度（主题有任务表时，如黑潮挑战的任务）
		/// </summary>
		protected override void OnInitialized()
		{
			// Registers AddTaskProgress with ThemeComponent so finished tasks report to this
			// theme.
			SingleComponent<ThemeComponent>.Instance.Register(AddTaskProgress);
		}

		protected override void OnScheduled(bool runInitEvent)
		{
			// Set before the base call so anything the base runs already reads this period's date.
			m_RankDate = StartTime;
			base.OnScheduled(runInitEvent);
		}

		protected override void OnStart(TimeScheduler scheduler)
		{
			m_RankDate = StartTime;
			base.OnStart(scheduler);
		}

		public ETTask<int> QueryIndexAsync(string guid, long rankDate)
		{
			return Api.Rank.QueryIndexAsync(RankType, ID, guid, GetRankDate(rankDate));
		}

		public async ETTask TryInsertAsync(Role role, long score, long rankDate)
		{
			if (!CheckRule())
			{
				return;
			}
			await Api.Rank.TryInsertAsync(role, RankType, ID, score, GetRankDate(rankDate));
		}

		protected ETTask<RankRecord[]> QueryRecordsAsync(int from, int count, long rankDate)
		{
			return Api.Rank.QueryRecordsAsync(RankType, ID, from, count, GetRankDate(rankDate));
		}

		/// <summary>
		/// 排行所属活动期的开始时间（向战区服发消息时按它选战区服）
		/// </summary>
		public long GetRankStartTime(long rankDate)
		{
			return StartTime;
		}

		/// <summary>
		/// 本服是否代表战区（本战区第一个结算的服）
		/// </summary>
		protected bool IsZoneFirst(long rankDate)
		{
			return App.GameServerConfig.IsZoneFirst(GetRankStartTime(rankDate));
		}

		protected override void DoBalance(long date)
		{
			if (!Support)
			{
				return;
			}

			if (RankConfig.IsZoneRank(RankType))
			{
				if (IsZoneFirst(date))
				{
					// The request carries the theme ID, the resolved rank date and the current
					// game time.
					DData req = new DData("id", ID, "date", GetRankDate(date), "time", DateMgr.Game.Now);
					Api.Zone.PostZone(GetRankStartTime(date), IMSGID.MSG_G2CS_THEME_RANK_BALANCE, req);
				}
				// Zone ranks always return here; the local mailing below runs only for non-zone
				// ranks.
				return;
			}

			DoLocalRankBonus(date, DateMgr.Game.Now).Coroutine();
		}

		private async ETVoid DoLocalRankBonus(long date, long time)
		{
			int times = 0;
			while (true)
			{
				// Pages start at rank 1: pass 0 asks from rank 1, pass 1 from rank 101, each for
				// 100 records.
				var records = await QueryRecordsAsync(times * PER_QUERY_COUNT + 1, PER_QUERY_COUNT, date);
				if (records != null)
				{
					DoRankBonus(records, time, GetRankDate(date));
				}

				// A null or short page ends the loop; a full page of exactly 100 means one more
				// query, which may come back empty.
				if (records == null || records.Length < PER_QUERY_COUNT)
				{
					break;
				}

				++times;
			}
			await LogTARank(PER_QUERY_COUNT);
		}

		/// <summary>
		/// 按名次发放排行奖励；名次没有奖励时停止（记录按名次排序）
		/// </summary>
		public virtual void DoRankBonus(IEnumerable<RankRecord> datas, long time, long rankDate = 0L)
		{
			var ranks = Config.GetCategory2<RankBonusConfigCategory>();
			if (ranks == null)
			{
				return;
			}

			foreach (var record in datas)
			{
				// Stops at the first rank without a bonus row, so records must arrive in rank
				// order; later records of the page are not mailed.
				var rankBonus = ranks.GetRankBonus(ID, record.Rank);
				if (rankBonus == null)
				{
					return;
				}

				Mail.Personal
					.Create(GetRankMailTitle(), GetRankMailContent(record), null)
					.SetAttach(rankBonus.GetBonusList(), Name)
					.SetSendTime(time)
					.Post(record.Guid);
			}
		}

		/// <summary>
		/// [可选重写] 获取排行邮件标题
		/// </summary>
		protected virtual string GetRankMailTitle()
		{
			return Mail.Localize("Mail_BalanceTitle", Name);
		}

		/// <summary>
		/// [可选重写] 获取排行邮件内容
		/// </summary>
		protected virtual string GetRankMailContent(RankRecord record)
		{
			return Mail.Localize("Mail_BalanceContent", Name, record.Rank);
		}

		/// <summary>
		/// 结算后查询本期排行前 count 名（数据平台日志用）
		/// </summary>
		protected virtual async ETTask LogTARank(int count)
		{
			// Uses the current RankDate rather than the balanced date.
			await Api.Rank.QueryMembersAsync(RankType, ID, 1, count, GetRankDate(RankDate));
		}
	}
}
