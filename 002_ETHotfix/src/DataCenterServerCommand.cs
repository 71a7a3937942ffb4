using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Inner commands 6001 and 6002 (DataCenterSystem sends them to the Login role): set a role's
    /// name, and look a name or a guid up, in the global name registry of the DataCenterServerComponent.
    /// </summary>
    public class CMD_G2D_SET_NAME : AInnerCommand
    {
        public override ushort MsgID => IMSGID.CMD_G2D_SET_NAME;

        public override ETTask<DData> Handle(DData args)
        {
            return DataCenterServerSystem.CMD_G2D_SET_NAME(SingleComponent<DataCenterServerComponent>.Instance, args);
        }
    }

    public class CMD_G2D_QUERY_NAME : AInnerCommand
    {
        public override ushort MsgID => IMSGID.CMD_G2D_QUERY_NAME;

        public override ETTask<DData> Handle(DData args)
        {
            return DataCenterServerSystem.CMD_G2D_QUERY_NAME(SingleComponent<DataCenterServerComponent>.Instance, args);
        }
    }
}
