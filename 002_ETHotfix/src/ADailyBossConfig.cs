using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the boss step tables: a group's rows, in table order, are its steps 1, 2, ...
	/// </summary>
	public abstract class ADailyBossConfigCategory : ACategory<ADailyBossConfig>
	{
		protected Dictionary<int, List<ADailyBossConfig>> m_Groups;

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Groups = new Dictionary<int, List<ADailyBossConfig>>();
			foreach (ADailyBossConfig config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out List<ADailyBossConfig> steps))
				{
					steps = new List<ADailyBossConfig>();
					m_Groups.Add(config.Group, steps);
				}

				steps.Add(config);
			}
		}

		/// <summary>
		/// Null for an unknown group or a step outside 1 to GetMaxStep.
		/// </summary>
		public ADailyBossConfig GetConfig(int group, int step)
		{
			if (!m_Groups.TryGetValue(group, out List<ADailyBossConfig> steps) || step < 1 || step > steps.Count)
			{
				return null;
			}

			return steps[step - 1];
		}

		/// <summary>
		/// The group's number of steps; 0 for an unknown group.
		/// </summary>
		public int GetMaxStep(int group)
		{
			return m_Groups.TryGetValue(group, out List<ADailyBossConfig> steps) ? steps.Count : 0;
		}
	}

	/// <summary>
	/// The base of the boss step rows; a row class overrides the columns its table holds.
	/// </summary>
	public abstract class ADailyBossConfig : IConfig
	{
		public virtual int Group { get; protected set; }
		public virtual int Hp { get; protected set; }
		public virtual Fix64 AtkUp { get; protected set; }
		public virtual Fix64 AtkSpeedUp { get; protected set; }
		public virtual int[] Reward { get; protected set; }
	}
}
