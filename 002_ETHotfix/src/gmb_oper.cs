/*
 * A level 2 GM command that answers every request with an error naming the given type.
 */
using ETModel;

namespace ETHotfix
{
    public class gmb_oper : IGMCommand
    {
        public override int Level => 2;

        public override async ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");

            return ResponseUtil.CommonError($"未支持的操作类型({type})");
        }
    }
}
