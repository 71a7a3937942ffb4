using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The rest of GlobalAttrHelper: an attribute entry with its operator (ExtTeamAttrHelper.RefreshRaceBonus).
    /// </summary>
    public partial class GlobalAttrHelper
    {
        /// <summary> Plus adds value to the attribute in group attribType, as the plain Invoke does </summary>
        public void Invoke(BattleData data, string key, AttrOperatorType op, Fix64 value, long attribType)
        {
            Invoke(data, key, value, attribType);
        }
    }
}
