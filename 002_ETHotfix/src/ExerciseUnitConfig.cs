using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The special values (hp, attack... as UnitData.SetSpecialValue reads them) that an exercise
	/// (its ConfigId) gives a unit.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ExerciseUnitConfigCategory : ACategory<ExerciseUnitConfig>
	{
		public static ExerciseUnitConfigCategory Instance;

		protected Dictionary<(int, int), ExerciseUnitConfig> m_Units;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Units = new Dictionary<(int, int), ExerciseUnitConfig>();
			foreach (ExerciseUnitConfig config in dict.Values)
			{
				m_Units[(config.ConfigId, config.UnitId)] = config;
			}
		}

		/// <summary>
		/// The special values of a unit in an exercise, null when it has none.
		/// </summary>
		public DData GetSpecialData(int configId, int unitId)
		{
			Initialize();
			return m_Units.TryGetValue((configId, unitId), out var config) ? config.Other : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ExerciseUnitConfig : IConfig
	{
		protected int m_ConfigId;
		protected int m_UnitId;
		protected DData m_Other;

		// 列名 ConfigId、UnitId、Other 为推测：演练、单位、其特殊数值
		public int ConfigId { get { Initialize(); return m_ConfigId; } protected set { m_ConfigId = value; } }
		public int UnitId { get { Initialize(); return m_UnitId; } protected set { m_UnitId = value; } }
		public DData Other { get { Initialize(); return m_Other; } protected set { m_Other = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			ConfigId = QueryInt("ConfigId");
			UnitId = QueryInt("UnitId");
			Other = QueryData("Other");
			return base.Initialize();
		}
	}
}
