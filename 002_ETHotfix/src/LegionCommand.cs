using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A player command of the legion's plays (legion boss, legion war, wild roar, destiny arena),
    /// found and run by CommandComponent as any RoleCommand.
    /// </summary>
    public abstract class LegionCommand : RoleCommand
    {
    }
}
