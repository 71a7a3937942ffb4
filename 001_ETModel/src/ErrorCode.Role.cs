namespace ETModel
{
    public static partial class ErrorCode
    {
        // Tip keys of a role's cost checks (RoleExtension.CheckCostX), answered through
        // ResponseUtil.CommonError: the client's keys are those of ErrType (Data_Error,
        // NotEnough_Diamond, NotEnough_Item); gold and hero exp follow the same form.
        public const string ERR_DataError = "Data_Error";
        public const string ERR_NotEnough_Gold = "NotEnough_Gold";
        public const string ERR_NotEnough_Diamond = "NotEnough_Diamond";
        public const string ERR_NotEnough_UnitExp = "NotEnough_UnitExp";
        public const string ERR_NotEnough_Item = "NotEnough_Item";
    }
}
