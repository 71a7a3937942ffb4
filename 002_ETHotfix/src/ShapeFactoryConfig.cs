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
	}

	public partial class ShapeFactoryConfig : IConfig
	{
		protected int m_Slot;
		protected int m_Exp;
		protected int m_Gold;
		protected int m_Diamond;

		public int Slot { get { Initialize(); return m_Slot; } protected set { m_Slot = value; } }
		public int Exp { get { Initialize(); return m_Exp; } protected set { m_Exp = value; } }
		public int Gold { get { Initialize(); return m_Gold; } protected set { m_Gold = value; } }
		public int Diamond { get { Initialize(); return m_Diamond; } protected set { m_Diamond = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Slot = QueryInt("Slot");
			Exp = QueryInt("Exp");
			Gold = QueryInt("Gold");
			Diamond = QueryInt("Diamond");
			return base.Initialize();
		}
	}
}
