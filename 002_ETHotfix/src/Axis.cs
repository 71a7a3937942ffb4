namespace ETHotfix
{
	/// <summary>
	/// 坐标轴
	/// </summary>
	public enum Axis
	{
		/// <summary>
		/// X is 0, Y is 1 and Z is 2.
		/// </summary>
		X,
		Y,
		Z,
	}
}
