using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The artisan (shape factory) levels (the row's Id, from 1): the shape skill slots a level
	/// opens, and what reaching it costs (artisan exp, gold, diamond).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ShapeFactoryConfigCategory : ACategory<ShapeFactoryConfig>
	{
		public static ShapeFactoryConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The most shape skill slots a level opens: the slots a castle's shape skills fill.
		/// </summary>
		public int GetSlotCount()
		{
			int count = 0;
			foreach (ShapeFactoryConfig config in this.Values)
			{
				if (config.Slot > count)
					count = config.Slot;
			}
			return count;
		}
	}

	public partial class ShapeFactoryConfig : IConfig
	{
		protected int m_Slot;
		protected int m_Exp;
		protected int m_Gold;
		protected int m_Diamond;
		protected int m_Exchange;
		protected Fix64 m_ShapeCd;
		protected Fix64 m_InitCd;

		public int Slot { get { Initialize(); return m_Slot; } protected set { m_Slot = value; } }
		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }
		public int Diamond { get { Initialize(); return m_Diamond; } protected set { m_Diamond = value; } }
		// The column names below are guessed from the members.
		// 形态属性转换率 (CastleHelper.GetShapeAttrs)
		public int Exchange { get { Initialize(); return m_Exchange; } protected set { m_Exchange = value; } }
		// 形态技能冷却缩减（百分比）
		public Fix64 ShapeCd { get { Initialize(); return m_ShapeCd; } protected set { m_ShapeCd = value; } }
		// 第一个形态技能初始冷却（百分比）
		public Fix64 InitCd { get { Initialize(); return m_InitCd; } protected set { m_InitCd = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Slot = QueryInt("Slot");
			Exp = QueryInt("Exp");
			Gold = QueryInt("Gold");
			Diamond = QueryInt("Diamond");
			Exchange = QueryInt("Exchange");
			ShapeCd = QueryFix64("ShapeCd");
			InitCd = QueryFix64("InitCd");
			return base.Initialize();
		}
	}
}
