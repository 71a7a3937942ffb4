using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class ShapeFetterConfigCategory : ACategory<ShapeFetterConfig>
	{
		public static ShapeFetterConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One shape fetter (atlas entry): the shapes it joins. Its attributes per level are in
	/// ShapeFetterAttrConfig.
	/// </summary>
	public class ShapeFetterConfig : IConfig
	{
		protected int[] m_Shapes;

		public int[] Shapes { get { Initialize(); return m_Shapes; } protected set { m_Shapes = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Shapes = QueryIntArrayS("Shapes");
			return base.Initialize();
		}
	}
}
