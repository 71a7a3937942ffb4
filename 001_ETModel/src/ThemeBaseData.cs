namespace ETModel
{
	/// <summary>
	/// 主题活动数据的基类（ThemeModuleData 即一期活动的模块数据）
	/// </summary>
	public class ThemeBaseData : DDirtyObject
	{
		/// <summary>
		/// 是否激活（由各数据类型决定；未定义的类型视为未激活）
		/// </summary>
		public virtual bool IsActive => false;

		public ThemeBaseData(string index, DData data, bool markAsDirty = false) : base(index, data, markAsDirty)
		{
		}
	}
}
