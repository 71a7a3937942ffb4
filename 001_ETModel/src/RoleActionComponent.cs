using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The actions sent to a player (PlayerExtension.SendAction), run one after another in the player's turn.
    /// </summary>
    public class RoleActionComponent : Component
    {
        public Player Player { get; set; }

        public readonly Queue<(Func<Role, ETTask> Action, string Name)> Actions = new Queue<(Func<Role, ETTask>, string)>();

        public bool IsRunning { get; set; }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            base.Dispose();
            this.Actions.Clear();
            this.IsRunning = false;
            this.Player = null;
        }
    }
}
