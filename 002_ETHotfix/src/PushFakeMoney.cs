/*
 * Push handler that adds the "num" amount of fake money to the role, with "GM" as the source. A
 * value of zero or below does nothing.
 */
using ETModel;

namespace ETHotfix
{
    public class PushFakeMoney : IPushHandler
    {
        public override string Name => "PushFakeMoney";

        public override async ETTask Run(Role role, DData args)
        {
            var num = args.QueryInt("num");
            if (num > 0)
            {
                role.AddFakeMoney(num, "GM");
            }

            await ETTask.CompletedTask;
        }
    }
}
