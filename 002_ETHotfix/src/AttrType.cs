using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// Attribute ids and attribute group keys. An attribute's id is its row id in the attribute table
    /// (AttrConfig); ids from 15001 up are extended attributes, read under a prefix named by an
    /// ExtAttrType (GetEnum). A group key joins a group kind and a sub id (BuildKey).
    /// </summary>
    public static class AttrType
    {
        /// <summary>
        /// Group kinds of the battle's own groups: a skill's (100) and a buff's (101), as the callers build them.
        /// </summary>
        public static class SrcType
        {
            public const int Skill = 100;
            public const int Buff = 101;
        }

        // Group kind of the buffs that control all attributes: a guess, nothing in the code shows the number.
        public const int AllAttrControlType = 102;

        // Group kinds of the role's cultivation groups (RoleCultivateData.Groups): the same groups the
        // battle fills under AttribGlobal's names and ExtTeamAttrHelper under AttributeType's.
        public const int COLLECTION = (int)AttribGlobal.Collection;
        public const int COLLECTION_STELE = (int)AttribGlobal.CollectionStele;
        public const int ORIGIN_ALTAR = (int)AttribGlobal.OriginAltar;
        public const int SHAPE = (int)AttribGlobal.Shape;
        public const int SHAPE_FETTER = (int)AttribGlobal.ShapeFetter;
        public const int ZODIAC = (int)AttribGlobal.Zodiac;
        public const int ENGRAVING = (int)AttribGlobal.ThroneFetter;
        public const int ENGINE_TALENT = (int)AttribGlobal.EngineTalent;
        public const int FISHS = (int)AttribGlobal.FishingRodStar;
        public const int DRONE = (int)AttribGlobal.Drone;
        public const int HERO_SPIRIT = (int)AttribGlobal.HeroSpirit;
        public const int BLESS = AttributeType.Bless;
        public const int FISHING = AttributeType.Fish;
        public const int FISHING_ROD = AttributeType.FishRod;
        public const int TITLE_LEVEL = AttributeType.Title;

        public const string AtkPercent = nameof(AtkPercent);
        public const string FixHp = nameof(FixHp);
        public const string SkillCD = nameof(SkillCD);
        public const string SummonCrit = nameof(SummonCrit);
        public const string SummonDamage = nameof(SummonDamage);

        // The kind sits in the high 32 bits, the sub id in the low ones: a guess of the layout.
        public static long BuildKey(int type, int subId)
        {
            return ((long)type << 32) | (uint)subId;
        }

        /// <summary>
        /// The attribute's id, 0 for an attribute the table doesn't hold.
        /// </summary>
        public static int GetType(string name)
        {
            return AttrConfigCategory.Instance.GetConfig(name)?.Id ?? 0;
        }

        public static string GetName(int id)
        {
            return AttrConfigCategory.Instance.Get(id)?.Key;
        }

        // Each kind of enum has its own range of ExtAttrType numbers: a guess, nothing in the code
        // shows them. The named ExtAttrType values (close/remote attack, summon, air/land) stand for
        // themselves.
        private const int RaceBase = 1000;
        private const int JobBase = 2000;
        private const int AtkTypeBase = 3000;
        private const int UnitTypeBase = 4000;
        private const int MonsterTypeBase = 5000;

        public static int GetEnumType(ExtAttrType type) => (int)type;
        public static int GetEnumType(UnitRace race) => RaceBase + (int)race;
        public static int GetEnumType(UnitJob job) => JobBase + (int)job;
        public static int GetEnumType(AtkType atkType) => AtkTypeBase + (int)atkType;
        public static int GetEnumType(UnitType unitType) => UnitTypeBase + (int)unitType;
        public static int GetEnumType(MonsterType monsterType) => MonsterTypeBase + (int)monsterType;

        public static int GetEnumType(UnitAtkKind kind)
        {
            return (int)(kind == UnitAtkKind.Close ? ExtAttrType.AtkKind_Close : ExtAttrType.AtkKind_Remote);
        }

        public static int GetEnumType(UnitFloor floor)
        {
            return (int)(floor == UnitFloor.Air ? ExtAttrType.US_Air : ExtAttrType.US_Land);
        }

        /// <summary>
        /// The enum value an ExtAttrType number stands for (its name prefixes extended attributes).
        /// </summary>
        public static object GetEnum(ExtAttrType type)
        {
            int value = (int)type;
            if (value >= MonsterTypeBase) return (MonsterType)(value - MonsterTypeBase);
            if (value >= UnitTypeBase) return (UnitType)(value - UnitTypeBase);
            if (value >= AtkTypeBase) return (AtkType)(value - AtkTypeBase);
            if (value >= JobBase) return (UnitJob)(value - JobBase);
            if (value >= RaceBase) return (UnitRace)(value - RaceBase);
            switch (type)
            {
                case ExtAttrType.AtkKind_Close:
                    return UnitAtkKind.Close;
                case ExtAttrType.AtkKind_Remote:
                    return UnitAtkKind.Remote;
                case ExtAttrType.US_Air:
                    return UnitFloor.Air;
                case ExtAttrType.US_Land:
                    return UnitFloor.Land;
            }

            return type;
        }
    }
}
