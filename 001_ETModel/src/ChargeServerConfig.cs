/*
 * Holds the charge servers' config entries; after the base initialization, the category stores
 * itself in the static Instance, and each entry answers ChargeServer with itself.
 */
namespace ETModel
{
    /// <summary>
    /// The charge servers.
    /// </summary>
    public class ChargeServerConfigCategory : AServerConfigCategory<ChargeServerConfig>
    {
        public static ChargeServerConfigCategory Instance;

        public override AppType AppType => AppType.Charge;

        public override void Initialize()
        {
            base.Initialize();
            Instance = this;
        }
    }

    public class ChargeServerConfig : AServerConfig
    {
        public override ChargeServerConfig ChargeServer => this;
    }
}
