using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the troops tables.
	/// </summary>
	public class TroopsConfigCategory : ACategory<TroopsConfig>
	{
		/// <summary>
		/// The rows of a group (a chapter's troops), in Id order; empty for a group without rows.
		/// </summary>
		public List<TroopsConfig> GetDatas(int group)
		{
			List<TroopsConfig> list = new List<TroopsConfig>();
			foreach (TroopsConfig config in dict.Values)
			{
				if (config.Group == group)
					list.Add(config);
			}
			list.Sort((a, b) => a.Id.CompareTo(b.Id));
			return list;
		}
	}

	/// <summary>
	/// The base of the troops rows: one wave's unit; a row class overrides the columns its table
	/// holds.
	/// </summary>
	public class TroopsConfig : IConfig
	{
		public virtual int Group { get; protected set; }
		public virtual int Wave { get; protected set; }
		public virtual int UnitID { get; protected set; }
		public virtual int Num { get; protected set; }
		public virtual int Level { get; protected set; }
		public virtual int ShowLv { get; protected set; }
		public virtual bool IsTeam { get; protected set; }
		public virtual float[] Delay { get; protected set; }
		public virtual DData Other { get; protected set; }
		public virtual int[] BirthPos { get; protected set; }
		public virtual int Site { get; protected set; }
		// 出生方式: 0 spreads the units of one row in time (TroopsBattleField)
		public virtual int BirthType { get; protected set; }

		/// <summary>
		/// Plays the row at another level (and shown level) from now on, as a battle of a themed
		/// level group does (CarnivalDungeonBattleField).
		/// </summary>
		public void SetLevel(int level, int showLv)
		{
			Initialize();
			Level = level;
			ShowLv = showLv;
		}
	}
}
