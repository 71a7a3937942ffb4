using ETModel;

namespace ETHotfix
{
    public static partial class ChargeComponentSystem
    {
        /// <summary>
        /// The server's first-charge version (a time): roles whose own version is older get their
        /// first-charge rewards anew (UpdateFirstChargeVersion).
        /// </summary>
        public static void SetFirstChargeVersion(this ETModel.ChargeComponent self, int time)
        {
            GameWorld.I.Misc.FirstChargeVersion = time;
        }
    }
}
