/*
 * Answers the command with success and changes nothing.
 */
using ETModel;

namespace ETHotfix
{
	[Message(6157)]
	public class CMD_MONSTERATLAS_ALL : RoleCommand
	{
		public override ushort GetMsgID() => 6157;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return ResponseUtil.Success;
		}
		
		/// <summary>
		/// Maps Mage, Archer, Guardian, Summoner and Vanguard to their own per-quality activation
		/// record keys and adds one at the given quality. Any other job returns before anything is
		/// recorded.
		/// </summary>
		private void AddPictureTaskProg(Role role, UnitConfig config, int quality)
		{
			int recordKey = 0;
			switch (config.UnitJob)
			{
				case UnitJob.Mage:
					recordKey = RecordKey.Picture_ActiveMageCountByQuality;
					break;
				case UnitJob.Archer:
					recordKey = RecordKey.Picture_ActiveArcherCountByQuality;
					break;
				case UnitJob.Guardian:
					recordKey = RecordKey.Picture_ActiveGuardianCountByQuality;
					break;
				case UnitJob.Summoner:
					recordKey = RecordKey.Picture_ActiveSummonerCountByQuality;
					break;
				case UnitJob.Vanguard:
					recordKey = RecordKey.Picture_ActiveVanguardCountByQuality;
					break;
				default:
					return;
			}
			role.AddRecord(recordKey,quality,1);
		}
	}
}
