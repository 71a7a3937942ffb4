using System;
using System.Collections.Generic;

namespace ETModel
{
    [ObjectSystem]
    public class DebugComponentAwakeSystem : AwakeSystem<DebugComponent>
    {
        public override void Awake(DebugComponent self)
        {
            // A test server (--test, App.DebugTrue) runs every GM command, any other none above level 0 (guessed: no
            // file sets the level).
            self.DebugLevel = App.Options?.IsTestMode == true ? byte.MaxValue : (byte) 0;
            self.Load();
        }
    }

    [ObjectSystem]
    public class DebugComponentLoadSystem : LoadSystem<DebugComponent>
    {
        public override void Load(DebugComponent self)
        {
            self.Load();
        }
    }

    /// <summary>
    /// The GM commands (every IGMCommand class, by its name) and the debug level of this server: a
    /// command runs when its Level is not above it.
    /// </summary>
    public class DebugComponent : SingleComponent<DebugComponent>
    {
        private readonly Dictionary<string, IGMCommand> commands = new Dictionary<string, IGMCommand>();

        public byte DebugLevel;

        /// <summary>
        /// The game time (seconds) before the clock was last shifted, to tell whether the shift crossed a day.
        /// </summary>
        public int PreShiftTime;

        public void Load()
        {
            this.commands.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof (IGMCommand)))
            {
                this.commands[type.Name] = (IGMCommand) Activator.CreateInstance(type);
            }
        }

        public bool TryGetValue(string name, out IGMCommand command)
        {
            return this.commands.TryGetValue(name, out command);
        }
    }
}
