/*
 * Hero and resonance equipment entries built on EquipEns. Each class adds only a static Create
 * factory that forwards to its constructor. HeroEquipEns also keeps the equipping owner id under
 * the "er" key and overrides IsEquip to derive the equipped state from that id.
 */
using System;


namespace ETModel
{
	public class HeroEquipEns : EquipEns
	{
        public static HeroEquipEns Create(DContainer container, string index, DData db, bool isDirty = true)
        {
            return new HeroEquipEns(container, index, db, isDirty);
        }

		public long Equiper
		{
			get { return this.GetLong("er", 0); }
			set { this.SetLong("er", value); }
		}

        /// <summary>
        /// Any id of zero or below counts as unequipped, including the default 0 returned when "er"
        /// is absent.
        /// </summary>
        override public bool IsEquip { get { return this.Equiper > 0; } }

        public bool IsCustom { get { return this.Index == string.Empty; } }

        public HeroEquipEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {

        }
	}

    public class ResonanceEquipEns : HeroEquipEns
    {
        public static ResonanceEquipEns Create(DContainer container, string index, DData db, bool isDirty = true)
        {
            return new ResonanceEquipEns(container, index, db, isDirty);
        }

        public ResonanceEquipEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {

        }
    }
}
