/*
 * Keeps an integer score per legion name, read as zero when unset, supporting accumulate,
 * overwrite and read, and finds the highest and lowest score across a given set of legions.
 */
using System.Collections.Generic;

namespace ETModel
{
	public class LegionWarWeeklyScore: AGameplayObject
	{
		public override string DataKey => "p2";

		public bool IsEmpty => this.Count == 0;

		public LegionWarWeeklyScore(DDomain domain, DData db = null) : base(domain, db)
		{
		}

		public int AddScore(string legion, int value)
		{
			value += this.GetInt(legion, 0);
			this.SetInt(legion, value);
			return value;
		}

		public void SetScore(string legion, int value)
		{
			this.SetInt(legion, value);
		}

		public int GetScore(string legion)
		{
			return this.GetInt(legion, 0);
		}

		public (int, int) GetMaxMinScore(ICollection<string> legions)
		{
			var max = 0;
			// Here -1 marks that no minimum is taken yet; since max starts at 0, negative scores
			// never raise it, and an empty set returns (0, -1).
			var min = -1;
			foreach (var legion in legions)
			{
				var value = this.GetScore(legion);
				if (value > max)
				{
					max = value;
				}
				if (value < min || min == -1)
				{
					min = value;
				}
			}
			return (max, min);
		}
	}
}
