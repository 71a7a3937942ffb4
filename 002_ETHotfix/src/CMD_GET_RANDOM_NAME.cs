using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Ten numbers of the name pool, for the client's random names (a number N reads as the name 指挥官N).
	/// </summary>
	public class CMD_GET_RANDOM_NAME : RoleCommand
	{
		public override ushort GetMsgID() => MSGID.GET_RANDOM_NAME;
		public override ETTask<DData> ProcessCommand(Role role, DData args)
		{
			return SingleComponent<NameComponent>.Instance.CMD_GET_RANDOM_NAME();
		}
	}
}
