namespace ETConfig
{
    public static class Constant
    {
        /// <summary>
        /// Tip keys for errors, each key its own name, as ResponseUtil.CommonError takes it.
        /// </summary>
        public static class ErrorCode
        {
            public const string Data_Error = nameof(Data_Error);
            public const string Unit_NoFound = nameof(Unit_NoFound);
            public const string Unit_Slot_Lock = nameof(Unit_Slot_Lock);
            public const string VoidClash_UnitEx = nameof(VoidClash_UnitEx);
        }
    }
}
