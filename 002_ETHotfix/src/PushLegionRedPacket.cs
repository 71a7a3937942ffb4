using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The role's red packet tasks' times by task id (LegionInfoExtension.SyncRedPacketData pushes them): the role
    /// takes them as its own, and its update carries them to the client.
    /// </summary>
    public class PushLegionRedPacket : IPushHandler
    {
        public override string Name => "PushLegionRedPacket";

        public override async ETTask Run(Role role, DData args)
        {
            foreach (var pair in args)
            {
                int id = int.Parse(pair.Key);
                role.Legion.AddRedPackTaskTimes(id, args.QueryInt(pair.Key) - role.Legion.GetRedPackTaskTimes(id));
            }
            await ETTask.CompletedTask;
        }
    }
}
