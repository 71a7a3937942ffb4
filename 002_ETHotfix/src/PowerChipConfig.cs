/*
 * Loads the power chip rows. The category makes itself the shared Instance once the base loading
 * is done, and each row reads its attribute name and fixed-point value from its columns the first
 * time either property is read.
 */
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class PowerChipConfigCategory : ACategory<PowerChipConfig>
	{
		public static PowerChipConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Instance is set only after base.EndInit returns, so it stays null until this
			// category has finished loading.
			Instance = this;
		}
	}

	/// <summary>
	/// One power chip level (the row's Id): the player attribute it adds.
	/// </summary>
	public class PowerChipConfig : IConfig
	{
		protected string m_Attr;
		protected Fix64 m_AttrValue;

		public string Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		public Fix64 AttrValue { get { Initialize(); return m_AttrValue; } protected set { m_AttrValue = value; } }

		public override bool Initialize()
		{
			// Once m_Initialized is set this returns false, and the getters use the stored values
			// without querying the columns again.
			if (m_Initialized)
				return false;
			Attr = QueryString("Attr");
			AttrValue = QueryFix64("AttrValue");
			return base.Initialize();
		}
	}
}
