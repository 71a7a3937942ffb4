using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 荒野咆哮参赛军团: one legion in the day's race, kept under its guid: its name, icon and dist
	/// (from when it joined), its members in the race and how many of them race now (downed ones
	/// do not), the distance run up to StartTime and the speed since, its buffs by item id (each
	/// with its rate "a", per-copy rate "ba", copies "num" and their expiries "sq") and its downed
	/// players with the time they come back. The keys of the fields set during the race are
	/// guessed.
	/// </summary>
	public class WildRoarLegion : AGameplayEntity
	{
		public WildRoarLegion(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty)
		{
		}

		public string Guid => m_Index;

		public string Name => GetString("name");

		public int Icon => GetInt("icon");

		public int Dist => GetInt("dist");

		public List<string> Members
		{
			get => GetStringList("members");
			set => Set("members", value);
		}

		public int JoinPlayer
		{
			get => GetInt("join");
			set => SetInt("join", value);
		}

		/// <summary>
		/// Stored with a scale of 100.
		/// </summary>
		public global::Fix64 Distance
		{
			get => GetFix64("distance", 100);
			set => SetFix64("distance", value, 100);
		}

		public long StartTime
		{
			get => GetLong("start");
			set => SetLong("start", value);
		}

		/// <summary>
		/// Stored with a scale of 100.
		/// </summary>
		public global::Fix64 NewSpeed
		{
			get => GetFix64("speed", 100);
			set => SetFix64("speed", value, 100);
		}

		public DData Buffs
		{
			get => GetData("buffs");
			set => Set("buffs", value);
		}

		public DData DownPlayer
		{
			get => GetData("down");
			set => Set("down", value);
		}

		public bool CheckJoin(string guid)
		{
			return Members != null && Members.Contains(guid);
		}

		/// <summary>
		/// The distance at the time: the distance at StartTime plus the speed since then.
		/// </summary>
		public global::Fix64 GetDistance(long time)
		{
			if (time <= StartTime)
			{
				return Distance;
			}
			return Distance + NewSpeed * (global::Fix64) (time - StartTime);
		}

		/// <summary>
		/// One unit of speed for each member racing now (guessed from the callers: speed follows
		/// JoinPlayer).
		/// </summary>
		public global::Fix64 GetBaseSpeed()
		{
			return (global::Fix64) JoinPlayer;
		}

		/// <summary>
		/// The sum of the buffs' rates.
		/// </summary>
		public global::Fix64 GetBuffAdd()
		{
			global::Fix64 add = (global::Fix64) 0;
			if (Buffs != null)
			{
				foreach (var pair in Buffs)
				{
					add += ((DData) pair.Value).QueryFix64("a");
				}
			}
			return add;
		}

		/// <summary>
		/// How many copies of the item's buff are on the legion now.
		/// </summary>
		public int GetItemUseUpperLimit(int itemId)
		{
			return Buffs?.QueryData(itemId.ToString())?.QueryInt("num") ?? 0;
		}

		/// <summary>
		/// The legion as the client sees it: its bag and its guid.
		/// </summary>
		public DData GetData()
		{
			DData data = Export();
			data.Set("guid", Guid);
			return data;
		}
	}
}
