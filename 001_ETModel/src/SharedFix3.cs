using System;

namespace NPBehave
{
    /// <summary>
    /// A Fix3 shared between a behaviour-tree node and its blackboard.
    /// </summary>
    [Serializable]
    public class SharedFix3 : SharedValue<Fix3>
    {
    }
}
