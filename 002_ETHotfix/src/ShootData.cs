namespace ETHotfix
{
    /// <summary>
    /// A unit's shot as it stands: the enemy it aims at and how far that enemy is (the squared
    /// distance, as FightInfo keeps it, in whole units).
    /// </summary>
    public class ShootData
    {
        public long TargetId;
        public int Distance;
    }
}
