namespace ETHotfix
{
    /// <summary>
    /// Ids of a unit's attribute groups kept by the battle: growth, the equipment groups (Equip_Skill1 up to, not including, BehaveDrag, which UnitData clears together), the weekly attributes, and the kind of a battle buff's group (AttrType.SrcType.Buff, as BuffHelper builds it). The numbers are a guess beside the ids the code writes out (13, 23, 29, 30, 101, 111-118).
    /// </summary>
    public static class GroupTemplateId
    {
        public const int Grow_Attr = 1;
        public const int Equip_Skill1 = 40;
        public const int Equip_Awaken = 41;
        public const int Equip_Dress = 42;
        public const int Equip_HolyItem = 43;
        public const int Equip_HolyItemCore = 44;
        public const int Equip_SpiritRealmLink = 45;
        public const int Equip_Throne = 46;
        public const int Extp_Emblem = 47;
        public const int BehaveDrag = 48;
        public const int ExtWeekAttr = 49;
        public const int Battle_Buff = ETModel.AttrType.SrcType.Buff;
    }
}
