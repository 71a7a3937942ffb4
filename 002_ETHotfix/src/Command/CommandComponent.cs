using System;
using System.Collections.Concurrent;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The player commands by message id: every RoleCommand class of the Hotfix, built on Awake and
    /// again on each Load, under its GetMsgID().
    /// </summary>
    public class CommandComponent : SingleComponent<CommandComponent>
    {
        public readonly ConcurrentDictionary<ushort, RoleCommand> Commands = new ConcurrentDictionary<ushort, RoleCommand>();

        public readonly ConcurrentDictionary<ushort, string> Names = new ConcurrentDictionary<ushort, string>();

        /// <summary>
        /// The commands Disable took out, until Restore puts them back or the next Load.
        /// </summary>
        public readonly ConcurrentDictionary<ushort, RoleCommand> Disabled = new ConcurrentDictionary<ushort, RoleCommand>();

        public void Awake()
        {
            this.Load();
        }

        public void Load()
        {
            this.Commands.Clear();
            this.Names.Clear();
            this.Disabled.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(RoleCommand)))
            {
                RoleCommand command = (RoleCommand)Activator.CreateInstance(type);
                ushort msgId = command.GetMsgID();
                if (this.Commands.TryGetValue(msgId, out RoleCommand exist))
                {
                    Log.Error($"{nameof(RoleCommand)} {msgId} of {type.Name} is already {exist.GetType().Name}");
                    continue;
                }

                this.Commands[msgId] = command;
                this.Names[msgId] = $"{msgId}/{type.Name}";
            }
        }

        public bool TryGetValue(ushort msgId, ref RoleCommand command)
        {
            return this.Commands.TryGetValue(msgId, out command);
        }

        /// <summary>
        /// The command is refused (as unknown) until Restore or the next Load.
        /// </summary>
        public void Disable(ushort msgId)
        {
            if (this.Commands.TryRemove(msgId, out RoleCommand command))
            {
                this.Disabled[msgId] = command;
            }
        }

        public void Restore(ushort msgId)
        {
            if (this.Disabled.TryRemove(msgId, out RoleCommand command))
            {
                this.Commands[msgId] = command;
            }
        }
    }
}
