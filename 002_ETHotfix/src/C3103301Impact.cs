/*
 * Does nothing and returns true for any target, including null.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 收容：半成品
    /// </summary>
    public class C3103301Impact : AImpactEffect   
    {
        protected async override ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {

            await ETTask.CompletedTask;
            return true;
        }
    }
}
