using System;

using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Admin replies are DData holding "code" (0 is success) and, as needed, "msg" or "data".
    /// </summary>
    public class AdminResult
    {
        /// <summary>
        /// These shared instances are built once; changing one changes every later reply that uses
        /// it.
        /// </summary>
        public static DData Argument { get; } = Error(Code.Argument);
        public static DData NotSupport { get; } = Error(Code.NotSupport);
        public static DData Privilege { get; } = Error(Code.Privilege);
        public static DData Frequency { get; } = Error(Code.Frequency);
        public static DData Duplicate { get; } = Error(Code.Duplicate);
        /// <summary>
        /// Numeric codes sent back to the admin caller. Groups: 1xxx general, 2xxx user, mail and
        /// guild, 4xxx arguments, 5xxx character, 6xxx orders.
        /// </summary>
        public class Code
        {
            /// <summary>
            /// 成功
            /// </summary>
            public const int Success = 0;
            /// <summary>
            /// 参数错误
            /// </summary>
            public const int Argument = 1001;
            /// <summary>
            /// 不支持的命令
            /// </summary>
            public const int NotSupport = 1002;
            /// <summary>
            /// 操作者权限不足
            /// </summary>
            public const int Privilege = 1003;
            /// <summary>
            /// 操作过渡频繁
            /// </summary>
            public const int Frequency = 1004;
            /// <summary>
            /// 服务器异常错误
            /// </summary>
            public const int Exception = 1005;
            /// <summary>
            /// 服务器逻辑错误
            /// </summary>
            public const int ServerError = 1006;
            /// <summary>
            /// 数据库错误
            /// </summary>
            public const int DBFailure = 1007;
            /// <summary>
            /// 操作失败
            /// </summary>
            public const int Failure = 1008;
            /// <summary>
            /// 重复提交操作
            /// </summary>
            public const int Duplicate = 1009;

            /// <summary>
            /// 用户操作不当
            /// </summary>
            public const int UserInvalidOper = 2001;
            /// <summary>
            /// 用户未找到
            /// </summary>
            public const int UserNotFound = 2002;
            /// <summary>
            /// 密码不正确
            /// </summary>
            public const int UserWrongPassword = 2003;
            /// <summary>
            /// 无效账号
            /// </summary>
            public const int UserBadAccount = 2004;
            /// <summary>
            /// 无效密码
            /// </summary>
            public const int UserBadPassword = 2005;
            /// <summary>
            /// 操作权限不足
            /// </summary>
            public const int UserBadPrivilege = 2006;
            /// <summary>
            /// 账号存在
            /// </summary>
            public const int UserExisted = 2007;

            /// <summary>
            /// 邮件类型使用不当
            /// </summary>
            public const int MailTypeError = 2101;
            /// <summary>
            /// 邮件标题为空
            /// </summary>
            public const int MailEmptyTitle = 2102;
            /// <summary>
            /// 邮件正文为空
            /// </summary>
            public const int MailEmptyContent = 2103;
            /// <summary>
            /// 邮件未指定发送对象
            /// </summary>
            public const int MailEmptyTarget = 2104;
            /// <summary>
            /// 邮件未设置附件
            /// </summary>
            public const int MailEmptyAttach = 2105;
            /// <summary>
            /// 邮件发送对象参数错误
            /// </summary>
            public const int MailBadTraget = 2106;
            /// <summary>
            /// 邮件附件参数错误
            /// </summary>
            public const int MailBadAttach = 2107;
            /// <summary>
            /// 邮件发送给谁
            /// </summary>
            public const int MailBadDist = 2107;
            /// <summary>
            /// 邮件模板ID配置错误
            /// </summary>
            public const int MailBadConfig = 2108;

            /// <summary>
            /// 敏感词检测失败
            /// </summary>
            public const int BadFilterWord = 2301;

            /// <summary>
            /// 名称检测失败
            /// </summary>
            public const int BadNameVerify = 2302;

            /// <summary>
            /// 名称已被占用
            /// </summary>
            public const int BadNameRepeat = 2303;
            /// <summary>
            /// 公告检测失败
            /// </summary>
            public const int BadNoticeVerify = 2304;
            /// <summary>
            /// 宣言检测失败
            /// </summary>
            public const int BadSloganVerify = 2305;
            /// <summary>
            /// 公会ID为空
            /// </summary>
            public const int PartyGuidEmpty = 2306;
            /// <summary>
            /// 公会不存在
            /// </summary>
            public const int PartyNoExist = 2307;
            /// <summary>
            /// 大喇叭内容为空
            /// </summary>
            public const int HornEmptyContent = 2308;

            /// <summary>
            /// 任务发布间隔不符合要求
            /// </summary>
            public const int BadTaskInterval = 2309;
            /// <summary>
            /// 任务发布次数不符合要求
            /// </summary>
            public const int BadTaskLimit = 2310;
            /// <summary>
            /// 公会成员不存在
            /// </summary>
            public const int PartyMemberNoExist = 2311;
            /// <summary>
            /// 设置公会职位为空
            /// </summary>
            public const int PartySetPostSubEmpty = 2312;
            /// <summary>
            /// 公会副帮主已经到达上限
            /// </summary>
            public const int PartyPostUpper = 2313;
            /// <summary>
            /// 不能将帮主设置为帮主
            /// </summary>
            public const int PartyPostLeader = 2314;

            /// <summary>
            /// 分发范围不符合要求
            /// </summary>
            public const int BadDistValue = 4001;
            /// <summary>
            /// 分发时间不符合要求
            /// </summary>
            public const int BadTimeValue = 4002;
            /// <summary>
            /// 参数对象空
            /// </summary>
            public const int TargetEmpty = 4003;
            /// <summary>
            /// 参数对象列表为空
            /// </summary>
            public const int TargetsEmpty = 4004;
            /// <summary>
            /// IP地址格式错误
            /// </summary>
            public const int BadIpFormat = 4005;
            /// <summary>
            /// 操作参数格式错误
            /// </summary>
            public const int BadArgFormat = 4006;
            /// <summary>
            ///  列表参数为空
            /// </summary>
            public const int DistListEmpty = 4007;
            /// <summary>
            /// 参数不合法
            /// </summary>
            public const int BadValueRange = 4008;
            /// <summary>
            /// 指定参数列表为空
            /// </summary>
            public const int ArgsListEmpty = 4009;
            /// <summary>
            /// 查询参数不合法
            /// </summary>
            public const int BadDistName = 4010;
            /// <summary>
            /// 数据重复
            /// </summary>
            public const int DuplicateDistName = 4011;

            /// <summary>
            /// 角色ID为空
            /// </summary>
            public const int RoleGuidEmpty = 5001;
            /// <summary>
            /// 角色列表为空
            /// </summary>
            public const int RoleListEmpty = 5002;
            /// <summary>
            /// 角色账号为空
            /// </summary>
            public const int RoleAccountEmpty = 5003;
            /// <summary>
            /// 角色不存在
            /// </summary>
            public const int RoleNotExist = 5004;
            /// <summary>
            /// 角色名称为空
            /// </summary>
            public const int RoleNameEmpty = 5005;
            /// <summary>
            /// 角色名称不匹配
            /// </summary>
            public const int RoleNameNotMatch = 5006;
            /// <summary>
            /// 角色ID不合法
            /// </summary>
            public const int RoleGuidInvalid = 5007;

            /// <summary>
            /// 订单ID为空
            /// </summary>
            public const int OrderEmpty = 6001;
            /// <summary>
            /// 订单ID不存在
            /// </summary>
            public const int OrderNotExist = 6002;
            /// <summary>
            /// 订单已领取
            /// </summary>
            public const int OrderConsumed = 6003;
            /// <summary>
            /// 订单状态不合法
            /// </summary>
            public const int OrderBadState = 6004;
            /// <summary>
            /// 订单更新失败
            /// </summary>
            public const int OrderUpdateFail = 6005;
        }

        /// <summary>
        /// Error with a text message under "msg".
        /// </summary>
        public static DData Error(int code, string msg)
        {
            return new DData("code", code, "msg", msg);
        }

        /// <summary>
        /// Error with detail data under "data" instead of a message.
        /// </summary>
        public static DData Error(int code, DData failure)
        {
            return new DData("code", code, "data", failure);
        }

        public static DData Error(int code)
        {
            return new DData("code", code);
        }

        /// <summary>
        /// Only the exception message is sent back; the stack trace is not.
        /// </summary>
        public static DData Exception(Exception ex)
        {
            return Error(Code.Exception, ex.Message);
        }

        public static DData Success(DData data)
        {
            return new DData("code", 0, "data", data);
        }

        public static DData Success()
        {
            return new DData("code", 0);
        }

        /// <summary>
        /// Changes the given reply in place; used when the reply object belongs to the caller, as
        /// with PlayerSystem.Run.
        /// </summary>
        public static void SetError(DData result, int code, string msg)
        {
            result.Set("code", code);
            result.Set("msg", msg);
        }

        public static void SetError(DData result, int code)
        {
            result.Set("code", code);
        }

        public static void SetSuccess(DData result)
        {
            result.Set("code", 0);
        }

        public static void SetSuccess(DData resut, DData data)
        {
            resut.Set("code", 0);
            resut.Set("data", data);
        }

        public static DData GetSuccess(DData result)
        {
            return result.QueryData("data");
        }

        /// <summary>
        /// A reply with no "code" counts as success, because the code defaults to 0.
        /// </summary>
        public static bool IsSuccess(DData data)
        {
            return data.QueryInt("code", 0) == 0;
        }

        /// <summary>
        /// Returns 0 when there is no code, the same as success.
        /// </summary>
        public static int GetCode(DData data)
        {
            return data.QueryInt("code", 0);
        }
    }
}
