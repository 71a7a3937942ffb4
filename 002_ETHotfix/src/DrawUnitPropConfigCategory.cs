using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The hero draw odds. It also keeps the heroes taken out of the draw pools while a hero draw
	/// theme that features them (its RefConfig) is open.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DrawUnitPropConfigCategory : ACategory<DrawUnitPropConfig>
	{
		public static DrawUnitPropConfigCategory Instance;

		private readonly HashSet<int> m_Exclude = new HashSet<int>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// Takes a hero out of the draw pools.
		/// </summary>
		public void Exclude(int unitId)
		{
			m_Exclude.Add(unitId);
		}

		/// <summary>
		/// Puts a hero taken out by Exclude back into the draw pools.
		/// </summary>
		public void Include(int unitId)
		{
			m_Exclude.Remove(unitId);
		}

		/// <summary>
		/// The heroes taken out of the draw pools.
		/// </summary>
		public HashSet<int> GetExclude()
		{
			return m_Exclude;
		}
	}
}
