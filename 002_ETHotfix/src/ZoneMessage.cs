namespace ETHotfix
{
	/// <summary>
	/// 游戏服经战区服转发给各服的聊天消息：值为收方处理者的 MsgID（IMSGID），按所带参数对应
	/// </summary>
	public enum ZoneMessage : ushort
	{
		/// <summary>
		/// 跨服聊天（AChat.Pack 的 "c"）-> 各服 ChatComponentSystem.MSG_G2G_CROSS_CHAT
		/// </summary>
		Zone_Chat = IMSGID.MSG_G2G_CROSS_CHAT,

		/// <summary>
		/// 跨服弹幕（"c", "dist"，与 CrossServerComponentSystem.SendBulletChat 同形）-> 各服 MSG_G2G_CROSS_BULLET_CHAT
		/// </summary>
		Zone_BulletChat = IMSGID.MSG_G2G_CROSS_BULLET_CHAT,

		/// <summary>
		/// 军团聊天 -> 军团所在服 LegionSystem.MSG_G2G_LEGION_CHAT
		/// </summary>
		Legion_Chat = IMSGID.MSG_G2G_LEGION_CHAT,
	}
}
