namespace ETModel
{
	/// <summary>
	/// 主题子类型（ThemeHandler 的 CType）
	/// </summary>
	public enum ThemeSubType
	{
		Duration,
		AnniversaryCake,
		AnniversaryGame,
		AppointmentTask,
		BossRiseBattle,
		BossRelayBattle,
		BubbleDragon,
		JumpMapGame,
		MergeBigWatermelon,
	}
}
