namespace ETModel
{
	/// <summary>
	/// 图片分发服务
	/// </summary>
	public class DistServerComponent : SingleComponent<DistServerComponent>
	{
		/// <summary>
		/// 图片读取器
		/// </summary>
		public CorExecutor Reader;

		/// <summary>
		/// 图片写入器
		/// </summary>
		public CorExecutor Writer;
	}
}/// namespace ETModel
