/*
 * Holds one attribute power row, an attribute name and its Fix64 power, read from the Attr and
 * Power columns the first time either property is read.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One attribute power row.
	/// </summary>
	public class AttrPowerJPConfig : IConfig
	{
		protected string m_Attr;
		protected Fix64 m_Power;

		public string Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		public Fix64 Power { get { Initialize(); return m_Power; } protected set { m_Power = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Attr = QueryString("Attr");
			Power = QueryFix64("Power");
			return base.Initialize();
		}
	}
}
