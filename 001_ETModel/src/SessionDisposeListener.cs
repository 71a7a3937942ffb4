using System;

namespace ETModel
{
    /// <summary>
    /// On a session: runs its Listener once when the session is disposed (the connection is gone).
    /// </summary>
    public class SessionDisposeListener : Component
    {
        public Action Listener { get; set; }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            Action listener = this.Listener;
            this.Listener = null;
            listener?.Invoke();
        }
    }
}
