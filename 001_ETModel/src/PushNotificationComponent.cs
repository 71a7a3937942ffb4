namespace ETModel
{
    /// <summary>
    /// Push notifications to offline players: the sender (null when push is disabled) and the
    /// daily timer of the configured push times.
    /// </summary>
    public class PushNotificationComponent : SingleComponent<PushNotificationComponent>
    {
        public IPushNotification PN;
        public ChainTimer Timer;

        protected override void OnDisposed()
        {
            base.OnDisposed();
            this.Timer?.Dispose();
            this.Timer = null;
            this.PN = null;
        }
    }
}
