#pragma warning disable // Disable all warnings

namespace ETModel
{
    /// <summary>
    /// 跨服聊天消息类型
    /// </summary>
    public enum CrossMsgType : int
    {
        /// <summary>
        /// 铁域争锋弹幕投票类型
        /// </summary>
        BulletCupVote = 3,
    }
}
