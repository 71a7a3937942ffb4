/*
 * Keeps one integer code per numbered parameter key, read and written through
 * ParamKey.GetParam(index).
 */
namespace ETModel
{
	/// <summary>
	/// 一元抽奖
	/// </summary>
	public class ThemeLuckyCode : Theme
	{ 
		public ThemeLuckyCode(DContainer container, string index, DData db) 
			: base(container, index, db)
		{
		}

		/// <summary>
		/// 获取用于抽奖之前获得最大码
		/// </summary>
		public int GetCode(int index)
		{
			return GetInt(ParamKey.GetParam(index), 0);
		}

		/// <summary>
		/// 设置用于抽奖之前获得最大码
		/// </summary>
		public void SetCode(int index, int code)
		{
			SetInt(ParamKey.GetParam(index), code);
		}

		/// <summary>
		/// 清除所有抽奖码
		/// </summary>
		public void ClearCode(int max)
		{
			// Removes the keys for indices 1 through max, inclusive; a max of 0 or less removes
			// nothing.
			for (int i = 1; i <= max; i++)
			{
				Remove(ParamKey.GetParam(i));
			}
		}
	
	}
}
