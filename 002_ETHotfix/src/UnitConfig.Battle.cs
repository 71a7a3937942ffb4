using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public partial class UnitConfig
	{
		protected HashSet<int> m_Buffs;

		/// <summary>
		/// The buffs a unit of this row starts its battle with (UnitData refreshes each). Read from
		/// the "Buffs" column: the column name is guessed from the member.
		/// </summary>
		public HashSet<int> Buffs { get { Initialize(); return m_Buffs ??= new HashSet<int>(QueryIntArrayS("Buffs")); } }

		/// <summary>
		/// The skill that makes a unit of this row immune to an element: the Other column's
		/// "FireImmunity", "FrozenImmunity"... entry (key guessed, as the BuffType immunity names), 0
		/// for none.
		/// </summary>
		public int GetImmunityId(UnitAttr attr)
		{
			return Other.QueryInt($"{attr}Immunity", 0);
		}
	}
}
