namespace ETHotfix
{
    /// <summary>
    /// Publishing a skill's or buff's own message (a buff's CustomPublish, mostly for effects) on
    /// the battle field, for the triggers that wait on it.
    /// </summary>
    public class NPPublishMsg
    {
        /// <summary>
        /// Publishes msg with the unit it comes from, the unit it is on and the damage type; nothing
        /// for an empty msg or when publish is off.
        /// </summary>
        public static void Publish(BaseBattleField battleField, string msg, SubUnit fromUnit, SubUnit unit, bool publish = true, long damageType = 0)
        {
            if (!publish || string.IsNullOrEmpty(msg) || battleField?.MsgManager == null)
            {
                return;
            }
            battleField.MsgManager.Publish<SubUnit, SubUnit, long>(msg, fromUnit, unit, damageType);
        }
    }
}
