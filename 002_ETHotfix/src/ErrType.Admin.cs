/*
 * Maps each web admin error to an AdminResult.Code through the Code alias, and these names only
 * pick among those codes. Several errors share a code, so a caller seeing the number cannot tell
 * them apart. Being const fields, their values are compiled into each user, so changing a Code
 * value needs those users rebuilt.
 */
using Code = ETHotfix.AdminResult.Code;

namespace ETHotfix
{
    /// <summary>
    /// The web admin's errors, by the AdminResult code each one answers with.
    /// </summary>
    public static partial class ErrType
    {
        /// <summary>
        /// These three all answer Code.Argument: a bad argument, a missing one and a missing GM
        /// item look alike.
        /// </summary>
        public const int ErrAdminBadArgument = Code.Argument;
        public const int ErrAdminMissArgument = Code.Argument;
        public const int ErrAdminMissGMItem = Code.Argument;
        public const int ErrAnalysisBusy = Code.Frequency;
        public const int ErrAdminInnerFailure = Code.ServerError;
        public const int ErrAdminSendFailure = Code.Failure;
        public const int ErrAdminNotSetSelf = Code.UserInvalidOper;
        public const int ErrAdminMissTargetUser = Code.UserNotFound;
        public const int ErrAdminBadTargetPassword = Code.UserWrongPassword;
        public const int ErrAdminBadAccount = Code.UserBadAccount;
        public const int ErrAdminBadPassword = Code.UserBadPassword;
        public const int ErrAdminBadPrivilege = Code.UserBadPrivilege;
        public const int ErrAdminExistUser = Code.UserExisted;
        public const int ErrAdminMailBadTitle = Code.MailEmptyTitle;
        public const int ErrAdminMailBadContent = Code.MailEmptyContent;
        public const int ErrAdminMailBadAttach = Code.MailBadAttach;
        public const int ErrAdminIllegalName = Code.BadNameVerify;
        public const int ErrAdminHornIllegalContent = Code.HornEmptyContent;
        public const int ErrAdminNotFoundDist = Code.BadDistValue;
        public const int ErrAdminBadDistList = Code.DistListEmpty;
        public const int ErrAdminBadItemAmount = Code.BadValueRange;
        /// <summary>
        /// An empty argument count and an empty GM list both answer Code.ArgsListEmpty.
        /// </summary>
        public const int ErrAdminBadArgumentCount = Code.ArgsListEmpty;
        public const int ErrAdminGMListEmpty = Code.ArgsListEmpty;
        public const int ErrAdminNeedFormation = Code.RoleGuidEmpty;
        public const int ErrAdminRoleListEmpty = Code.RoleListEmpty;
        public const int ErrAdminBadFormation = Code.RoleGuidInvalid;
        public const int ErrAdminMissOrderId = Code.OrderEmpty;
    }
}
