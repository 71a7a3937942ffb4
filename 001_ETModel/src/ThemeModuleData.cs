/*
 * Holds one period's data inside a theme module, indexed by an "ID_startTime" key whose halves
 * ThemeId and StartTime parse back out. For example, "12_1700" gives ThemeId 12 and StartTime
 * 1700.
 */
namespace ETModel
{
	/// <summary>
	/// 主题模块中一期活动的数据
	/// </summary>
	public class ThemeModuleData : ThemeBaseData
	{
		public int Count => m_Data.Count;

		/// <summary>
		/// 活动ID（键 "ID_开始时间" 的前半）
		/// </summary>
		public int ThemeId => int.Parse(m_Index.Substring(0, m_Index.IndexOf('_')));

		/// <summary>
		/// 本期开始时间（键的后半）
		/// </summary>
		public long StartTime => long.Parse(m_Index.Substring(m_Index.IndexOf('_') + 1));

		public ThemeModuleData(string index, DData data, bool markAsDirty = false) : base(index, data, markAsDirty)
		{
		}

		public void Clear()
		{
			m_Data.Clear();
			// Clearing always calls SetDirty, even when the data was already empty.
			SetDirty();
		}

		/// <summary>
		/// data 中有 key 且与当前值不同时写入，返回是否改动
		/// </summary>
		public bool TrySetInt(DData data, string key)
		{
			if (!data.ContainsKey(key))
				return false;
			int value = data.QueryInt(key);
			// A present but equal value changes nothing: data holding the key with 5, over a
			// current 5, returns false and marks nothing dirty.
			if (value == GetInt(key))
				return false;
			CompareSetInt(key, value);
			return true;
		}

		public bool TrySetLong(DData data, string key)
		{
			if (!data.ContainsKey(key))
				return false;
			long value = data.QueryLong(key);
			if (value == GetLong(key))
				return false;
			CompareSetLong(key, value);
			return true;
		}
	}
}
