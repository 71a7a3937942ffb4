/*
 * Burden table kinds numbered from 1, so 0, a field's default, has no name.
 */
namespace ETHotfix
{
    /// <summary>
    /// Boss降临战斗负担表中的类型
    /// </summary>
    public enum BossRiseBattleBurdenType
    {
       Player=1,
       Race=2,
       Boss=3
    }
}
