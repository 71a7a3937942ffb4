using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Stores the client's push token on the role (SerProfile "fbt") and in the push timer's token hash
	/// (the argument's name "token" is guessed).
	/// </summary>
	public class CMD_UPLOAD_FIREBASETOKEN : RoleCommand
	{
		public override ushort GetMsgID()
		{
			return MSGID.CMD_UPLOAD_FIREBASETOKEN;
		}

		public override async ETTask<DData> ProcessCommand(Player player, DData args)
		{
			string token = args.QueryString("token");
			player.Role.SerProfile.FirebaseToken = token;
			SingleComponent<PushNotificationComponent>.Instance.SetToken(player.Guid, token);
			return ResponseUtil.Success;
		}
	}
}
