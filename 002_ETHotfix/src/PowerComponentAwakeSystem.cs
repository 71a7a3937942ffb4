/*
 * Forwards the Awake lifecycle call for PowerComponent to PowerComponentSystem.Awake.
 */
namespace ETHotfix
{
    [ObjectSystem]
    public class PowerComponentAwakeSystem : AwakeSystem<PowerComponent>
    {
        public override void Awake(PowerComponent self)
        {
            PowerComponentSystem.Awake(self);
        }
    }
}
