using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The relics (至宝), by class id.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class RelicConfigCategory : ACategory<RelicConfig>
	{
		/// <summary>
		/// The draw guarantee when no relic is left to guarantee: the relic core (as CMD_RELIC_DRAW reads it).
		/// </summary>
		private const int GuardCore = 1034;

		public static RelicConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The relic the role's draws guarantee (Profile.RelicDrawItem), chosen the first time it is asked.
		/// </summary>
		public int GetDrawItem(Role role)
		{
			if (role.Profile.RelicDrawItem <= 0)
			{
				role.Profile.RelicDrawItem = BuildGuardItem(role);
			}
			return role.Profile.RelicDrawItem;
		}

		/// <summary>
		/// A new guarantee: one of the relics the role lacks, each as likely; the relic core when it has them all.
		/// </summary>
		public int BuildGuardItem(Role role)
		{
			var missing = new List<int>();
			foreach (int id in GetKeys())
			{
				if (!role.Relics.Contains(id))
				{
					missing.Add(id);
				}
			}
			if (missing.Count == 0)
			{
				return GuardCore;
			}
			missing.Sort();
			return missing[RandomX.I.Next(missing.Count)];
		}
	}

	public class RelicConfig : IConfig
	{
		protected int m_Guard;

		// 保底：抽取进度达到该值时必得此至宝
		public int Guard { get { Initialize(); return m_Guard; } protected set { m_Guard = value; } }

		/// <summary>
		/// A relic in the figure (FigureInfo.Relics): the class id in the low 16 bits and the level
		/// above, as CollectionConfig.BuildFigure packs a collection.
		/// </summary>
		public static int BuildFigure(int classId, int level)
		{
			return classId | (level << 16);
		}

		/// <summary>
		/// The reverse of BuildFigure: (classId, level).
		/// </summary>
		public static (int, int) ParseFigure(int figure)
		{
			return (figure & 0xFFFF, figure >> 16);
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Guard = QueryInt("Guard");
			return base.Initialize();
		}
	}
}
