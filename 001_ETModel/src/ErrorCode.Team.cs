namespace ETModel
{
    public static partial class ErrorCode
    {
        // Tip keys of the team equipment swaps: each key its own name, as ResponseUtil.CommonError takes it.
        public const string Item_NoExist = nameof(Item_NoExist);
        public const string TeamPreset_EquipResonanceBlocked = nameof(TeamPreset_EquipResonanceBlocked);
        public const string TeamPreset_EquipSlotLocked = nameof(TeamPreset_EquipSlotLocked);
        public const string Unlock_Function = nameof(Unlock_Function);
    }
}
