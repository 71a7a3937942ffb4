using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A client command of a player, found by CommandComponent and reached by its message id.
    /// A command overrides ProcessCommand for the player or for the role.
    /// </summary>
    public abstract class RoleCommand
    {
        public abstract ushort GetMsgID();

        public virtual ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return this.ProcessCommand(player.Role, args);
        }

        public virtual ETTask<DData> ProcessCommand(Role role, DData args)
        {
            throw new NotSupportedException($"{this.GetType().Name} handles no command");
        }

        public virtual ETTask<DData> Execute(Player player, ushort msgId, DData args)
        {
            return this.ProcessCommand(player, args);
        }

        /// <summary>
        /// Runs after the result is recorded.
        /// </summary>
        public virtual void PostProcess(Player player, DData result)
        {
        }
    }
}
