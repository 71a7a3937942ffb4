namespace ETModel
{
    /// <summary>
    /// The center servers.
    /// </summary>
    public class CenterServerConfigCategory : AServerConfigCategory<CenterServerConfig>
    {
        public override AppType AppType => AppType.Center;
    }

    /// <summary>
    /// A center server; the first of the settings is the master (guessed: one writes the shared
    /// data, as the region's master of its group does).
    /// </summary>
    public class CenterServerConfig : AServerConfig
    {
        private bool isMaster;

        public override bool IsMaster => this.isMaster;

        public override CenterServerConfig CenterServer => this;

        public override void Bind()
        {
            base.Bind();
            this.isMaster = this.GetCategory<CenterServerConfigCategory>().Default == this;
        }
    }
}
