using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class AttrPowerConfigCategory : ACategory<AttrPowerConfig>
	{
		public static AttrPowerConfigCategory Instance;

		public override Type ConfigType
		{
			get { return typeof (AttrPowerConfig); }
		}
		// The same folder as AttrPowerJPConfig (a guess).
		public override string ConfigFile
		{
			get { return "Attr/AttrPowerConfig"; }
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The power of an attribute, zero for one without a row.
		/// </summary>
		public Fix64 GetAttrPower(string attr)
		{
			foreach (AttrPowerConfig config in dict.Values)
			{
				if (config.Attr == attr)
				{
					return config.Power;
				}
			}
			return Fix64.zero;
		}

		/// <summary>
		/// The attributes and their powers that count for a unit type (the row's Armor, Army,
		/// Turret or Hero flag; Hero for the hero kinds, Guard and Charger, as UnitConfigCategory
		/// joins them under UnitType.Hero), in Id order.
		/// </summary>
		public List<(string, Fix64)> GetAttrs(UnitType unitType)
		{
			var attrs = new List<(string, Fix64)>();
			int[] keys = GetKeys();
			Array.Sort(keys);
			foreach (int id in keys)
			{
				AttrPowerConfig config = dict[id];
				bool counts = unitType == UnitType.Armor ? config.Armor
						: unitType == UnitType.Army ? config.Army
						: unitType == UnitType.Turret ? config.Turret
						: (unitType == UnitType.Hero || unitType.IsHero()) && config.Hero;
				if (counts)
				{
					attrs.Add((config.Attr, config.Power));
				}
			}
			return attrs;
		}
	}
}
