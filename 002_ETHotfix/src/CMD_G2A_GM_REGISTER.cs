/*
 * Registers an account for a GM request by passing its four strings to GMRegister on the single
 * AccountServerComponent and returning that answer.
 */
using ETModel;

namespace ETHotfix
{
	// G->A GM注册账号 (RoleSystem.CreateAccount: account, password, idCard, name)
	[MessageHandler]
	public class CMD_G2A_GM_REGISTER: AInnerCommand
	{
		public override ushort MsgID { get; } = IMSGID.CMD_G2A_GM_REGISTER;

		public override ETTask<DData> Handle(DData args)
		{
			// The handler checks nothing itself, so GMRegister gets the arguments as sent.
			return AccountServerComponentSystem.GMRegister(ETModel.SingleComponent<AccountServerComponent>.Instance, args.QueryString("account"), args.QueryString("password"), args.QueryString("idCard"), args.QueryString("name"));
		}
	}
}
