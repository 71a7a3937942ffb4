using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// One ads activity row: an ad of a kind (watched for a reward, a milestone, ...) in a group,
	/// numbered No within its activity, with its condition.
	/// </summary>
	public class ActivityAdsConfig : ActivityConfig
	{
		protected int m_No;
		protected int m_Cond;
		protected int m_Group;
		protected ActivityAdsKind m_Kind;
		protected bool m_Disabled;

		public override int No { get { Initialize(); return m_No; } protected set { m_No = value; } }
		public override int Cond { get { Initialize(); return m_Cond; } protected set { m_Cond = value; } }
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public override ActivityAdsKind Kind { get { Initialize(); return m_Kind; } protected set { m_Kind = value; } }
		public override bool Disabled { get { Initialize(); return m_Disabled; } protected set { m_Disabled = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			No = QueryInt("No");
			Cond = QueryInt("Cond");
			Group = QueryInt("Group");
			Kind = QueryEnum<ActivityAdsKind>("Kind");
			Disabled = QueryBoolean("Disabled");
			return base.Initialize();
		}
	}
}
