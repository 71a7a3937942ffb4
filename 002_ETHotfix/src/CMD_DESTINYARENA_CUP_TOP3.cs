/*
 * Asks the zone server, addressed by the DestinyArenaComponent version, for the cup top three and
 * returns its reply as it is, errors included; there is no unlock check here.
 */
using ETModel;
using static ETHotfix.Api;

namespace ETHotfix
{

	public class CMD_DESTINYARENA_CUP_TOP3 : LegionCommand
	{
		public override ushort GetMsgID() => 9466;

		public override async ETTask<DData> ProcessCommand(Role role, DData args)
		{
			DData ret = await Zone.SendZone(SingleComponent<DestinyArenaComponent>.Instance.GetVersion(), IMSGID.CMD_G2CS_ZONE_DESTINYARENA_CUP_TOP3, DData.Empty);
			return ret;
		}
	}

}
