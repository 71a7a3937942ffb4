namespace ETModel
{
    /// <summary>
    /// A command one server sends another (InnerCommand.Send): InnerCommandComponent holds one
    /// instance of each class under its MsgID, and its Handle gives the reply.
    /// </summary>
    public abstract class AInnerCommand
    {
        public abstract ushort MsgID { get; }

        public abstract ETTask<DData> Handle(DData args);
    }
}
