/*
 * Void clash battle module, registered as "VoidClashBattle"; its Create factory wraps each key and
 * DData in VoidClashBattleData.
 */
namespace ETModel
{
	/// <summary>
	/// 虚空蚀刻大作战
	/// </summary>
	public class VoidClashBattleModule : ZoneThemeModule<VoidClashBattleData>
	{
		public override string Name => "VoidClashBattle";

		protected override VoidClashBattleData Create(string key, DData data, bool markAsDirty)
		{
			return new VoidClashBattleData(key, data, markAsDirty);
		}
	}
}/// namespace ETModel
