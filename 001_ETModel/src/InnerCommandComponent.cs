using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The inner commands and messages of the loaded code, one instance of each AInnerCommand class
    /// under its MsgID; Load rebuilds them after a hotfix reload.
    /// </summary>
    public class InnerCommandComponent : SingleComponent<InnerCommandComponent>
    {
        private readonly Dictionary<ushort, AInnerCommand> commands = new Dictionary<ushort, AInnerCommand>();

        public void Awake()
        {
            this.Load();
        }

        public void Load()
        {
            this.commands.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(AInnerCommand)))
            {
                AInnerCommand command = (AInnerCommand) Activator.CreateInstance(type);
                // Two classes under one MsgID throw here, naming the id.
                this.commands.Add(command.MsgID, command);
            }
        }

        public bool TryGetValue(ushort msgId, out AInnerCommand command)
        {
            return this.commands.TryGetValue(msgId, out command);
        }
    }
}
