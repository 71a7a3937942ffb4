using System;

namespace ETModel
{
    /// <summary>
    /// How a player's session came to be: a new entry, a login again (reconnect), or one that
    /// replaced an older session of the same player.
    /// </summary>
    public enum LoginState
    {
        enter,
        login,
        replace,
    }

    /// <summary>
    /// Why a player's session closes; set as the connection's Error.
    /// </summary>
    public static class DisconnectType
    {
        public const int OnDisconnect = 1;
        public const int kickOut = 2;
        public const int onReplace = 3;
    }

    /// <summary>
    /// A logged-in player's connection: binds the player and its client session both ways. Closing,
    /// a lost connection and sending go through the hooks the Hotfix binds
    /// (PlayerSessionComponentSystem.Load).
    /// </summary>
    public class PlayerSession : Component
    {
        public static Func<PlayerSession, ETTask> CloseProxy;
        public static Action<PlayerSession> DisconnectProxy;
        public static Action<PlayerSession, ushort, DData> MessageSender;
        public static Action<PlayerSession, ushort, byte[]> MessageBSender;

        public Player Player { get; private set; }

        public Session Session { get; set; }

        public LoginParameter LoginParameter { get; set; }

        public LoginState State { get; private set; }

        public void SetState(LoginState state)
        {
            this.State = state;
        }

        /// <summary>
        /// The player's session becomes this one; the client session finds the player through its
        /// PlayerProxy and tells this session when it goes.
        /// </summary>
        public void Bind(Player player, Session session)
        {
            this.Player = player;
            this.Session = session;
            player.Session = this;
            (session.GetComponent<PlayerProxy>() ?? session.AddComponent<PlayerProxy>()).Player = player;
            (session.GetComponent<SessionDisposeListener>() ?? session.AddComponent<SessionDisposeListener>()).Listener = () => DisconnectProxy?.Invoke(this);
        }

        public ETTask Close(int error)
        {
            if (this.Session != null)
            {
                this.Session.Error = error;
            }

            return CloseProxy(this);
        }

        public void SendMessage(ushort opcode, DData data)
        {
            MessageSender?.Invoke(this, opcode, data);
        }

        public void SendMessage(ushort opcode, byte[] data)
        {
            MessageBSender?.Invoke(this, opcode, data);
        }

        public void Send(IMessage message, bool flush = true)
        {
            this.Session?.Send(message, flush);
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            if (this.Player?.Session == this)
            {
                this.Player.Session = null;
            }
        }
    }
}
