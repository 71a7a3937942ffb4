/*
 * A level 1 GM command that answers every request with an error naming the given type.
 */
using ETModel;

namespace ETHotfix
{
    public class gma_oper : IGMCommand
    {
        public override int Level => 1;

        public override async ETTask<DData> Handle(Player player, DData args)
        {
            string type = args.QueryString("type");

            return ResponseUtil.CommonError($"未支持的操作类型({type})");
        }
    }
}
