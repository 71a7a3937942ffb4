using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// An enemy a unit can fight: its id and its distance (squared) from the unit when last looked.
    /// </summary>
    public class FightInfo
    {
        public long UnitId;
        public Fix64 Distance;
    }
}
