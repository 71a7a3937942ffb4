using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The kind of an exercise (also the name of its team). The numbers are guessed.
	/// </summary>
	public enum ExerciseType
	{
		Pve = 1,
		Pvp = 2,
	}

	/// <summary>
	/// The level of an exercise. The numbers are guessed.
	/// </summary>
	public enum ExerciseLevelType
	{
		Beginning = 1,
		Advanced = 2,
	}

	[Config((int)ETModel.ConfigType.Config)]
	public class ExerciseDataConfigCategory : ACategory<ExerciseDataConfig>
	{
		public static ExerciseDataConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The ids of the exercises of one kind and level.
		/// </summary>
		public List<int> GetConfigs(ExerciseType type, ExerciseLevelType level)
		{
			var ids = new List<int>();
			foreach (ExerciseDataConfig config in Values)
			{
				if (config.Type == (int)type && config.Level == (int)level)
					ids.Add(config.Id);
			}
			return ids;
		}
	}

	/// <summary>
	/// One exercise: its kind (an ExerciseType) and level (an ExerciseLevelType); its rewards
	/// are the row's bonus.
	/// </summary>
	public class ExerciseDataConfig : IConfig
	{
		protected int m_Type;
		protected int m_Level;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }

		/// <summary>
		/// Whether the exercise is open to the player: a beginning one always, an advanced one once every
		/// beginning exercise of its kind is won (a guess: no file shows the rule).
		/// </summary>
		public bool CheckUnlock(Player player)
		{
			if (Level != (int)ExerciseLevelType.Advanced)
				return true;
			foreach (int id in ExerciseDataConfigCategory.Instance.GetConfigs((ExerciseType)Type, ExerciseLevelType.Beginning))
			{
				if (!player.IsExercise(id))
					return false;
			}
			return true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Level = QueryInt("Level");
			return base.Initialize();
		}
	}
}
