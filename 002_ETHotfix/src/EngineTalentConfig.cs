using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The engine talents, by Id; MaxId is the largest Id, the length of the talents' packed star values.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngineTalentConfigCategory : ACategory<EngineTalentConfig>
	{
		public static EngineTalentConfigCategory Instance;

		public int MaxId { get; private set; }

		public override void EndInit()
		{
			base.EndInit();
			MaxId = 0;
			foreach (int id in dict.Keys)
			{
				if (id > MaxId)
					MaxId = id;
			}
			Instance = this;
		}
	}

	/// <summary>
	/// One engine talent: the amulets each level-up costs (Cost[level]), the talent before it
	/// (Front) and the level it must have (FrontLevel), and the total engine level (AllLevel) the
	/// level-up needs. Column names guessed from the members.
	/// </summary>
	public class EngineTalentConfig : IConfig
	{
		protected int[] m_Cost;
		protected int m_Front;
		protected int m_FrontLevel;
		protected int m_AllLevel;
		protected string m_Attr;
		protected Fix64[] m_AttrValue;

		public int[] Cost { get { Initialize(); return m_Cost; } protected set { m_Cost = value; } }
		public int Front { get { Initialize(); return m_Front; } protected set { m_Front = value; } }
		public int FrontLevel { get { Initialize(); return m_FrontLevel; } protected set { m_FrontLevel = value; } }
		public int AllLevel { get { Initialize(); return m_AllLevel; } protected set { m_AllLevel = value; } }
		// The attribute the talent gives and its value at each level (AttrValue[level - 1]); column names guessed as Cost's.
		public string Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		public Fix64[] AttrValue { get { Initialize(); return m_AttrValue; } protected set { m_AttrValue = value; } }

		/// <summary>
		/// Adds the talent's attribute at this level (the last level's for a higher one); nothing
		/// below level 1.
		/// </summary>
		public void AppendAttrs(int level, System.Collections.Generic.Dictionary<string, Fix64> attrs)
		{
			if (level <= 0 || AttrValue.Length == 0 || string.IsNullOrEmpty(Attr))
				return;
			attrs.AddValue(Attr, AttrValue[System.Math.Min(level, AttrValue.Length) - 1]);
		}

		/// <summary>
		/// Why the player can't level the talent up (at its last level, the front talent below
		/// FrontLevel, the total engine level below AllLevel), or null when it can.
		/// </summary>
		public string CheckUp(Player player)
		{
			var info = player.EngineTalentInfo;
			if (info.GetLevel(Id) >= Cost.Length)
				return "EngineTalent_MaxLevel";
			if (Front > 0 && info.GetLevel(Front) < FrontLevel)
				return "EngineTalent_NoFrontLevel";
			if (info.Level < AllLevel)
				return "EngineTalent_NoAllLevel";
			return null;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Cost = QueryIntArrayS("Cost");
			Front = QueryInt("Front");
			FrontLevel = QueryInt("FrontLevel");
			AllLevel = QueryInt("AllLevel");
			Attr = QueryString("Attr");
			AttrValue = QueryFix64ArrayS("AttrValue");
			return base.Initialize();
		}
	}
}
