namespace ETModel
{
    /// <summary>
    /// A one-way inner message (InnerCommand.Post): handled under its MsgID like a command; the
    /// reply is empty.
    /// </summary>
    public abstract class AInnerMessage : AInnerCommand
    {
        public override async ETTask<DData> Handle(DData args)
        {
            await this.Process(args);
            return new DData();
        }

        protected abstract ETTask Process(DData args);
    }
}
