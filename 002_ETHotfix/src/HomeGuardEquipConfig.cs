using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class HomeGuardEquipConfigCategory : ACategory<HomeGuardEquipConfig>
	{
		public static HomeGuardEquipConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// One home guard equipment: a base item (no Parent) takes a new slot, an upgrade replaces its
	/// Parent. It gives its slot Attr, the castle UpAttr, and its Behave to the castle (IsAll) or
	/// to the units of its Job (0 for all).
	/// </summary>
	public class HomeGuardEquipConfig : IConfig
	{
		protected int m_Parent;
		protected string m_Attr;
		protected Fix64 m_AttrValue;
		protected string m_UpAttr;
		protected Fix64 m_UpAttrValue;
		protected string m_Behave;
		protected bool m_IsAll;
		protected int m_Job;
		protected int m_IconType;

		public int Parent { get { Initialize(); return m_Parent; } protected set { m_Parent = value; } }
		public string Attr { get { Initialize(); return m_Attr; } protected set { m_Attr = value; } }
		public Fix64 AttrValue { get { Initialize(); return m_AttrValue; } protected set { m_AttrValue = value; } }
		public string UpAttr { get { Initialize(); return m_UpAttr; } protected set { m_UpAttr = value; } }
		public Fix64 UpAttrValue { get { Initialize(); return m_UpAttrValue; } protected set { m_UpAttrValue = value; } }
		public string Behave { get { Initialize(); return m_Behave; } protected set { m_Behave = value; } }
		public bool IsAll { get { Initialize(); return m_IsAll; } protected set { m_IsAll = value; } }
		public int Job { get { Initialize(); return m_Job; } protected set { m_Job = value; } }
		/// <summary>
		/// 2 is a talent: its Behave is the holy level.
		/// </summary>
		public int IconType { get { Initialize(); return m_IconType; } protected set { m_IconType = value; } }

		public bool IsBaseEquip => Parent == 0;

		public override bool Initialize()
		{
			if (this.m_Initialized)
			{
				return false;
			}
			this.Parent = this.QueryInt("Parent");
			this.Attr = this.QueryString("Attr");
			this.AttrValue = this.QueryFix64("AttrValue");
			this.UpAttr = this.QueryString("UpAttr");
			this.UpAttrValue = this.QueryFix64("UpAttrValue");
			this.Behave = this.QueryString("Behave");
			this.IsAll = this.QueryBoolean("IsAll");
			this.Job = this.QueryInt("Job");
			this.IconType = this.QueryInt("IconType");
			return base.Initialize();
		}
	}
}
