namespace ETHotfix
{
	/// <summary>
	/// 属性类型
	/// </summary>
	public enum ArtifactAttrType
	{
		/// <summary>
		/// Common is 0 and Condition is 2; 1 is left unused.
		/// </summary>
		Common, //无条件加成
		Condition = 2, //特定属性大于某个值的条件加成
	}
}
