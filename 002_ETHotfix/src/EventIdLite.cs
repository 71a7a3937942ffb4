namespace ETHotfix
{
	/// <summary>
	/// 角色事件（Game.EventSystem 的整数事件ID，与 ChargeComponentSystem.RecordCharged 发布的相同）
	/// </summary>
	public static class EventIdLite
	{
		/// <summary>
		/// 充值到账（role, price），含代金券
		/// </summary>
		public const int Role_RecordCharged = 10002;
	}

	/// <summary>
	/// 同 EventIdLite 的充值事件（活动处理者用的名字）
	/// </summary>
	public static class GameEventId
	{
		public const int ON_CHARGED = EventIdLite.Role_RecordCharged;
	}

	/// <summary>
	/// 现金充值事件（RecordRealCharged 发布，role, price）
	/// </summary>
	public static class EventIdType
	{
		public const int RecordCharged = 10009;

		/// <summary>
		/// 成员服就绪（dist）：战区把进行中的活动数据发给它（number guessed from the callers）
		/// </summary>
		public const int GameReady = 10010;
	}
}
