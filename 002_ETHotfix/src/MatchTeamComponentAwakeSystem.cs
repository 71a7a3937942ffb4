using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The match teams are read from their Redis hash when the component starts.
    /// </summary>
    [ObjectSystem]
    public class MatchTeamComponentAwakeSystem : AwakeSystem<MatchTeamComponent>
    {
        public override void Awake(MatchTeamComponent self)
        {
            self.Init().Coroutine();
        }
    }
}
