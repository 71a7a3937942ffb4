/*
 * Loads the trial relic table. Each row has a Type, the attribute names and their values, the
 * races, a buff id and a behaviour string, and all of them are parsed together on the first
 * property read. Instance is set only after base.EndInit.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The trial's relics: what a relic does (Type), with its attributes, races, buff and behaviour.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TrialRemainsConfigCategory : ACategory<TrialRemainsConfig>
	{
		public static TrialRemainsConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TrialRemainsConfig : IConfig
	{
		protected int m_Type;
		protected string[] m_Attr;
		protected int[] m_AttrValue;
		protected int[] m_Race;
		protected int m_Buff;
		protected string m_Behave;

		/// <summary>
		/// Every getter calls Initialize first, so reading any one property parses the whole row,
		/// and later reads return the stored fields.
		/// </summary>
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public string[] Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		public int[] AttrValue { get { Initialize(); return m_AttrValue; } protected set { m_AttrValue = value; } }
		public int[] Race { get { Initialize(); return m_Race; } protected set { m_Race = value; } }
		public int Buff { get { Initialize(); return m_Buff; } protected set { m_Buff = value; } }
		public string Behave { get { Initialize(); return m_Behave; } protected set { m_Behave = value; } }

		public override bool Initialize()
		{
			// Once the row is marked initialized, this returns false and no column is read again.
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Attr = QueryStringArrayS("Attr");
			AttrValue = QueryIntArrayS("AttrValue");
			Race = QueryIntArrayS("Race");
			Buff = QueryInt("Buff");
			Behave = QueryString("Behave");
			return base.Initialize();
		}
	}
}
