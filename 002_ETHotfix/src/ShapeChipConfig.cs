using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The shape chip rows, one per quality (Id is the quality).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ShapeChipConfigCategory : ACategory<ShapeChipConfig>
	{
		public static ShapeChipConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// True when the amount of chips makes up a whole shape of that quality
		/// (false for a quality without a row).
		/// </summary>
		public static bool CheckFullShape(int amount, Quality quality)
		{
			ShapeChipConfig config = Instance.Get((int)quality);
			return config != null && amount >= config.GetComposeNum();
		}
	}

	/// <summary>
	/// One shape quality: how many chips compose one shape.
	/// </summary>
	public class ShapeChipConfig : IConfig
	{
		protected int m_ComposeNum;

		// 合成一个形态所需碎片（列名为推测）
		public int ComposeNum { get { Initialize(); return m_ComposeNum; } protected set { m_ComposeNum = value; } }

		public int GetComposeNum()
		{
			return ComposeNum;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ComposeNum = QueryInt("ComposeNum");
			return base.Initialize();
		}
	}
}
