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

		// Ids above this are unit ids (as PreDraw and TryDraw read them); the rows up to it are qualities.
		private const int MaxQualityValue = 66;

		/// <summary>
		/// The highest Count of the up hero rows: a draw count at which every up hero is up.
		/// </summary>
		public int MaxDrawCount
		{
			get
			{
				int max = 0;
				foreach (DrawUnitPropConfig config in dict.Values)
				{
					if (config.Id > MaxQualityValue && config.Count > max)
					{
						max = config.Count;
					}
				}
				return max;
			}
		}

		/// <summary>
		/// The weights of the up heroes at drawCount total draws in a draw of drawType: each weighs up
		/// (DrawHelper.Select weighs the others 1).
		/// </summary>
		public Dictionary<int, int> GetDrawWeights(int drawCount, int up, DrawType drawType)
		{
			Dictionary<int, int> weights = new Dictionary<int, int>();
			foreach (DrawUnitPropConfig config in dict.Values)
			{
				if (config.Id <= MaxQualityValue || config.Count > drawCount)
				{
					continue;
				}
				if (config.DrawType != 0 && config.DrawType != (int)drawType)
				{
					continue;
				}
				weights[config.Id] = up;
			}
			return weights;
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
