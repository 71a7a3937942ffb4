namespace ETModel
{
    /// <summary>
    /// 跨服杯赛: the dist's side of the zone cup and dan play; its timer gives the cup's state and
    /// version (its start time).
    /// </summary>
    public class CupMatchComponent : SingleComponent<CupMatchComponent>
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
