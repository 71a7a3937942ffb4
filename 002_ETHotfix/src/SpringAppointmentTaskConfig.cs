using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class SpringAppointmentTaskConfigCategory : ThemeTaskConfigCategory
	{
		public static SpringAppointmentTaskConfigCategory Instance;
		public override System.Type ConfigType => typeof(SpringAppointmentTaskConfig);
		public override string ConfigFile => "Theme/SpringAppointmentTaskConfig";

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	/// <summary>
	/// A task of the spring appointment theme with the extra reward a VIP (theme type 211) gets
	/// (VipBonus item, VipNum amount; column names from the members).
	/// </summary>
	public class SpringAppointmentTaskConfig : ThemeTaskConfig
	{
		protected int m_VipBonus;
		protected int m_VipNum;

		public int VipBonus { get { Initialize(); return m_VipBonus; } protected set { m_VipBonus = value; } }
		public int VipNum { get { Initialize(); return m_VipNum; } protected set { m_VipNum = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			VipBonus = QueryInt("VipBonus");
			VipNum = QueryInt("VipNum");
			return base.Initialize();
		}
	}
}
