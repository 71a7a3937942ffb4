namespace ETModel
{
	/// <summary>
	/// 集结赛
	/// </summary>
	public class RallyMatchData : ThemeModuleData
	{
		/// <summary>
		/// 是否激活
		/// </summary>
		public override bool IsActive => Count > 0;

		#region 排名

		/// <summary>
		/// 获取排名
		/// </summary>
		/// <param name="rank"></param>
		/// <returns></returns>
		public string GetRank(int rank)
		{
			// Ranks are stored under their decimal string, so rank 3 is read from the key "3".
			return GetString(rank.ToString());
		}

		/// <summary>
		/// 获取排名
		/// </summary>
		/// <param name="role"></param>
		/// <returns></returns>
		public int GetRank(string role)
		{
			// Ranks are 1-based and run up to Count; a role that is not found gives 0.
			for (int i = 1; i <= Count; i++)
			{
				if (GetRank(i) == role)
					return i;
			}

			return 0;
		}

		/// <summary>
		/// 设置排名
		/// </summary>
		/// <param name="rank"></param>
		/// <param name="role"></param>
		public void SetRank(int rank, string role)
		{
			SetString(rank.ToString(), role);
		}

		public RankRecord[] GetRankRecords()
		{
			// An empty record set gives null rather than an empty array.
			if (!IsActive)
				return null;
			RankRecord[] array = new RankRecord[Count];
			for (int i = 0; i < Count; i++)
			{
				// Array slot i holds rank i + 1, so slot 0 holds rank 1.
				int num = i + 1;
				array[i] = new RankRecord
				{
					Guid = GetRank(num),
					Rank = num
				};
			}

			return array;
		}

		#endregion

		public RallyMatchData(string index, DData data, bool markAsDirty = false) : base(index, data, markAsDirty)
		{
		}
	}
}/// namespace ETModel
