using System;

namespace ETModel
{
    /// <summary>
    /// A GM command, known to DebugComponent by its class name. Handle runs it for a player on a
    /// game server; the Process* methods run it on the server role a command is sent to. A form a
    /// command does not take fails with NotSupportedException.
    /// </summary>
    public abstract class IGMCommand
    {
        /// <summary>
        /// The debug level the server needs to run the command; one that names none needs the
        /// players' level, above a server's without debugging.
        /// </summary>
        public virtual int Level => (int) App.Permission.Player;

        /// <summary>
        /// True when the player may not run it.
        /// </summary>
        public virtual bool IsLimit(Player player)
        {
            return false;
        }

        public virtual ETTask<DData> Handle(Player player, DData args) => throw new NotSupportedException($"{this.GetType().Name}.{nameof (Handle)}");

        public virtual ETTask<DData> Process(DData args) => throw new NotSupportedException($"{this.GetType().Name}.{nameof (Process)}");

        public virtual ETTask<DData> ProcessDist(DData args) => throw new NotSupportedException($"{this.GetType().Name}.{nameof (ProcessDist)}");

        public virtual ETTask<DData> ProcessZone(DData args) => throw new NotSupportedException($"{this.GetType().Name}.{nameof (ProcessZone)}");

        public virtual ETTask<DData> ProcessArea(PlayServiceConfig service, DData args) => throw new NotSupportedException($"{this.GetType().Name}.{nameof (ProcessArea)}");
    }
}
