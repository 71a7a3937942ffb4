/*
 * Holds one attribute entry: Attr as a string, Value as a Fix64 and Cond as an int. Any getter
 * triggers Initialize, which fills the three fields on its first run and then hands the result of
 * BaseAttrConfig.Initialize back.
 */
using ETModel;

namespace ETHotfix
{
	public class DroneLevelSumAttrConfig: BaseAttrConfig
	{
		protected string m_Attr;

		protected Fix64 m_Value;

		protected int m_Cond;

		public override string Attr
		{
			get { Initialize(); return m_Attr; }
			protected set { m_Attr = value; }
		}

		public override Fix64 Value
		{
			get { Initialize(); return m_Value; }
			protected set { m_Value = value; }
		}

		public int Cond
		{
			get { Initialize(); return m_Cond; }
			protected set { m_Cond = value; }
		}

		public DroneLevelSumAttrConfig()
		{
			m_HasBonus = false;
		}
		
		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			Attr = QueryString("Attr");
			Value = QueryFix64("Value");
			Cond = QueryInt("Cond");

			return base.Initialize();
		}
	}
}
