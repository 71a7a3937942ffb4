/*
 * Int codes for a camp war battle record: 1 success, 2 failure.
 */
namespace ETHotfix
{
    public static class CampWarBattleRecordType
    {
        public const int AttackSuccess = 1;
        public const int AttackFailure = 2;
    }
}
