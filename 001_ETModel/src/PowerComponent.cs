namespace ETModel
{
    /// <summary>
    /// 战力: binds the power change hooks of PowerModifiableValue to the role's power chain
    /// (PowerComponentSystem, again on each reload).
    /// </summary>
    public class PowerComponent : SingleComponent<PowerComponent>
    {
    }
}
