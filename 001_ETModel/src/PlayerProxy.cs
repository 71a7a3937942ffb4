namespace ETModel
{
    /// <summary>
    /// On a client session: the player logged in through it.
    /// </summary>
    public class PlayerProxy : Component
    {
        public Player Player { get; set; }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            this.Player = null;
        }
    }
}
