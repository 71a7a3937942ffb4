using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Each frame's end sends on and saves the legions changed in it (LegionSystem.LateUpdate), which no file ran.
    /// </summary>
    [ObjectSystem]
    public class LegionComponentLateUpdateSystem : LateUpdateSystem<LegionComponent>
    {
        public override void LateUpdate(LegionComponent self)
        {
            self.LateUpdate();
        }
    }
}
