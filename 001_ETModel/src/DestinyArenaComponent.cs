namespace ETModel
{
    /// <summary>
    /// 天命竞技场: the dist's side of the destiny arena, whose season runs on the zone; its timer
    /// gives the season's state and version.
    /// </summary>
    public class DestinyArenaComponent : SingleComponent<DestinyArenaComponent>
    {
        public ChainTimer Timer;

        protected override void OnDisposed()
        {
            this.Timer?.Dispose();
            this.Timer = null;
            base.OnDisposed();
        }
    }
}
