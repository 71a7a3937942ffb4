namespace ETModel
{
    /// <summary>
    /// The version settings the clients are checked against: Config is the version file as read,
    /// the other members are taken from it on each load.
    /// </summary>
    public class VersionComponent : SingleComponent<VersionComponent>
    {
        public DData Config;
        public VersionInfo ServerVersion;
        public VersionInfo ClientVersion;
        public bool IsTesting;
        public string EncryptDomainProxy;
    }

    public class VersionInfo
    {
        public string Version;

        public VersionInfo(string version)
        {
            this.Version = version;
        }
    }
}
