/*
 * For type "normal" it forwards the request arguments to the Match app as command 8002 and
 * discards the reply; every type then gets success.
 */
using ETModel;

namespace ETHotfix
{
    public class heroBattleTest_oper : IGMCommand
    {
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");
            if(type == "normal")
            {
                await InnerCommand.Send(AppType.Match, (ushort)8002, args);
            }

            return await ResponseUtil.SuccessTask();
        }
    }
}
