namespace ETModel
{
	/// <summary>
	/// 主题模块中一期活动的数据
	/// </summary>
	public class ThemeModuleData : DDirtyObject
	{
		public int Count => m_Data.Count;

		public ThemeModuleData(string index, DData data, bool markAsDirty = false) : base(index, data, markAsDirty)
		{
		}

		public void Clear()
		{
			m_Data.Clear();
			SetDirty();
		}
	}
}
