/*
 * Holds a pooled snapshot of a unit's build: identity, level and level step, advance, quality,
 * resonance, lock, type, awakening, spirit realm link, equipment and four emblem slots. An
 * instance is filled either from a keyed DData record through Restore or Refresh, or from a
 * UnitEns through the other Refresh overload. It can be copied or cloned into another pooled
 * instance. Dispose runs Clear before the object goes back to the pool, so the next Take starts
 * from zeroed fields.
 */
using ETModel;

namespace ETHotfix
{
    public class UnitDataCfg : Pool<UnitDataCfg>
    {
        public long IID;
        public int UnitId;
        public int Level;
        public int LevelStep;
        public int Advance;
        public int Quality;
        public int UnitAi;
        public int ResonanceLevel;
        public int ResonanceLevelStep;
        public int ResonanceLimitLevel;
        public bool Lock;
        public int Type;
        public int Awaken;
        public int SpiritRealmLinkQuality;
        public int SpiritRealmLinkUnitId;

        public DData Equips;
        public DData Emblems;

        /// <summary>
        /// Take draws from the pool, so the fields are either defaults or whatever Clear reset them
        /// to.
        /// </summary>
        public static UnitDataCfg Create()
        {
            return Take();
        }

        public static UnitDataCfg Create(int unitId, int level = 1, int levelStep = 0)
        {
            UnitDataCfg unit = Take();
            unit.UnitId = unitId;
            unit.Level = level;
            unit.LevelStep = levelStep;

            return unit;
        }

        /// <summary>
        /// Same as Create followed by Refresh(DData), so every field named in that overload is
        /// overwritten from the record.
        /// </summary>
        public static UnitDataCfg Restore(DData data)
        {
            UnitDataCfg unit = Take();
            unit.Refresh(data);
            return unit;
        }

        public void Refresh(DData data)
        {
            IID = data.QueryLong("IID");
            UnitId = data.QueryInt("UnitId");
            Level = data.QueryInt("Level");
            LevelStep = data.QueryInt("LevelStep");
            Advance = data.QueryInt("Advance");
            Quality = data.QueryInt("Quality");
            // The resonance fields are read from the keys ResonateLv, ResonateLvStep and
            // ResonateLimitLv, which do not match the field names.
            ResonanceLevel = data.QueryInt("ResonateLv");
            ResonanceLevelStep = data.QueryInt("ResonateLvStep");
            ResonanceLimitLevel = data.QueryInt("ResonateLimitLv");
            UnitAi = data.QueryInt("UnitAi");
            Lock = data.QueryBoolean("Lock");
            Type = data.QueryInt("Type");
            Equips = data.QueryData("eqs");
            Awaken = data.QueryInt("Awaken");
            SpiritRealmLinkQuality = data.QueryInt("SpiritRealmLinkQuality");
            SpiritRealmLinkUnitId = data.QueryInt("SpiritRealmLinkUnitId");
            // The Emblems DData is created once and then reused. Each refresh writes the four slot
            // values under the keys es1 to es4, taken from the record under the same keys.
            if (Emblems == null)
            {
                Emblems = new DData();
            }
            for (int i = 0; i < 4; ++i)
            {
                string key = $"es{i + 1}";
                Emblems.Add(key, data.QueryLong(key));
            }
        }

        /// <summary>
        /// This overload does not set UnitAi or any of the three resonance fields, so those keep
        /// whatever values the instance already held.
        /// </summary>
        public void Refresh(UnitEns unit)
        {
            IID = unit.IID;
            UnitId = unit.UnitId;
            Advance = unit.Advance;
            Quality = unit.Quality;
            Level = unit.Level;
            LevelStep = unit.LevelStep;
            Lock = unit.Lock;
            Type = unit.Type;
            Equips = unit.Equips;
            Awaken = unit.Awaken;
            SpiritRealmLinkQuality = unit.GetSpiritRealmLinkQuality();

            // The linked unit's id is looked up through the role's Domain. A link of 0 or less
            // gives 0, and so does a missing Domain or a missing linked unit.
            var character = ((IRoleEntity)unit).Domain;
            SpiritRealmLinkUnitId = unit.SpiritRealmLink <= 0 ? 0 : character?.GetUnit(unit.SpiritRealmLink)?.UnitId ?? 0;

            if (Emblems == null)
            {
                Emblems = new DData();
            }
            // Emblem slots are indexed 0 to 3 on the unit and stored under the keys es1 to es4.
            for (int i = 0; i < 4; ++i)
            {
                Emblems.Add($"es{i + 1}", unit.GetEmblem(i));
            }
        }

        /// <summary>
        /// Equips is assigned by reference, so the copy and the source share one DData. Emblems is
        /// replaced with a new empty DData, so the copy carries no emblem entries.
        /// </summary>
        public void Copy(UnitDataCfg data)
        {
            IID = data.IID;
            UnitId = data.UnitId;
            Level = data.Level;
            LevelStep = data.LevelStep;
            Advance = data.Advance;
            Quality = data.Quality;
            ResonanceLevel = data.ResonanceLevel;
            ResonanceLevelStep = data.ResonanceLevelStep;
            ResonanceLimitLevel = data.ResonanceLimitLevel;
            UnitAi = data.UnitAi;
            Lock = data.Lock;
            Type = data.Type;
            Equips = data.Equips;
            Awaken = data.Awaken;
            SpiritRealmLinkQuality = data.SpiritRealmLinkQuality;
            SpiritRealmLinkUnitId = data.SpiritRealmLinkUnitId;
            Emblems = new DData();
        }

        /// <summary>
        /// The clone comes from the pool and goes through Copy, so it shares Equips with this
        /// instance and starts with empty Emblems.
        /// </summary>
        public UnitDataCfg Clone()
        {
            var cloneData = Take();
            cloneData.Copy(this);
            return cloneData;
        }

        public void Clear()
        {
            IID = 0;
            UnitId = 0;
            Level = 0;
            LevelStep = 0;
            Advance = 0;
            Quality = 0;
            UnitAi = 0;
            ResonanceLevel = 0;
            ResonanceLevelStep = 0;
            ResonanceLimitLevel = 0;
            Lock = false;
            Type = 0;
            Equips = null;
            Awaken = 0;
            SpiritRealmLinkQuality = 0;
            SpiritRealmLinkUnitId = 0;
            // The Emblems instance is kept but emptied, so a later Refresh on the reused pooled
            // object writes into the same DData.
            Emblems?.Clear();
        }

        public override void Dispose()
        {
            Clear();
            base.Dispose();
        }
    }
}
