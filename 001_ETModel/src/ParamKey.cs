/*
 * Caches the keys DData.KEY gives for indexes 0 to 31, so GetParam can return them without
 * building them again.
 */
namespace ETModel
{
	/// <summary>
	/// 位置参数的键（第 index 个参数存在 DData.KEY(index) 下），常用的预先生成
	/// </summary>
	public static class ParamKey
	{
		private static readonly string[] s_Keys = new string[32];

		// 数量、列表参数的键（推测）
		public const string Num = "num";
		public const string List = "list";

		static ParamKey()
		{
			for (int i = 0; i < s_Keys.Length; i++)
			{
				s_Keys[i] = DData.KEY(i);
			}
		}

		/// <summary>
		/// An index out of range, negative ones included, falls back to DData.KEY.
		/// </summary>
		public static string GetParam(int index)
		{
			return index >= 0 && index < s_Keys.Length ? s_Keys[index] : DData.KEY(index);
		}
	}
}
