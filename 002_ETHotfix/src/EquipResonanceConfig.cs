using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The default gold equip group (an EquipGroupSkillConfig id) of a unit. Rows are keyed by the
	/// unit id (a guess: the callers only look a group up by unit id).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EquipResonanceConfigCategory : ACategory<EquipResonanceConfig>
	{
		public static EquipResonanceConfigCategory Instance;

		/// <summary>
		/// 0 when the unit has no row.
		/// </summary>
		public int GetEquipResonanceGroup(int unitId)
		{
			return Get(unitId)?.Group ?? 0;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EquipResonanceConfig : IConfig
	{
		protected int m_Group;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			return base.Initialize();
		}
	}
}
