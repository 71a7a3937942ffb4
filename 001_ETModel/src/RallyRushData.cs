/*
 * Holds one rally rush period in a single keyed store: each role's guess sits under its guid, next
 * to three fixed keys for the timer's time, the state and the seeds.
 */
using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 集结冲刺一期的数据：角色的竞猜（键为角色Guid，值为 int[]），以及计时器的时间、状态与各轮比赛种子
	/// </summary>
	public class RallyRushData : ThemeModuleData
	{
		/// <summary>
		/// These keys share the store with role guids, so any code walking the entries must skip
		/// the keys listed in ReservedKeys.
		/// </summary>
		private const string TimeKey = "time";
		private const string StateKey = "state";
		private const string SeedsKey = "seeds";

		/// <summary>
		/// 不是角色竞猜的键
		/// </summary>
		public static readonly HashSet<string> ReservedKeys = new HashSet<string>() { TimeKey, StateKey, SeedsKey };

		/// <summary>
		/// Unset time and state read as 0.
		/// </summary>
		public long Time { get { return GetLong(TimeKey, 0); } set { SetLong(TimeKey, value); } }
		public int State { get { return GetInt(StateKey, 0); } set { SetInt(StateKey, value); } }
		public int[] Seeds { get { return GetIntArray(SeedsKey); } set { Set(SeedsKey, value); } }

		public RallyRushData(string index, DData data, bool markAsDirty = false) : base(index, data, markAsDirty)
		{
		}
	}
}
