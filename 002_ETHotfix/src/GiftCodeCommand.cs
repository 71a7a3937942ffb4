using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Inner commands 6003 and 6004 (DataCenterSystem sends them to the Login role, beside the name registry's 6001 and
    /// 6002): a role's gift code, and a channel's gift code, exchanged by the GiftCodeComponent.
    /// </summary>
    public class CMD_G2D_EXCHANGE_CODE : AInnerCommand
    {
        public override ushort MsgID => IMSGID.CMD_G2D_EXCHANGE_CODE;

        public override ETTask<DData> Handle(DData args)
        {
            return GiftCodeComponentSystem.CMD_G2D_EXCHANGE_CODE(SingleComponent<GiftCodeComponent>.Instance, args);
        }
    }

    public class CMD_G2D_EXCHANGE_CHANNELCODE : AInnerCommand
    {
        public override ushort MsgID => IMSGID.CMD_G2D_EXCHANGE_CHANNELCODE;

        public override ETTask<DData> Handle(DData args)
        {
            return GiftCodeComponentSystem.CMD_G2D_EXCHANGE_CHANNELCODE(SingleComponent<GiftCodeComponent>.Instance, args);
        }
    }
}
