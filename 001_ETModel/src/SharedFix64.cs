using System;

namespace NPBehave
{
    /// <summary>
    /// A Fix64 shared between a behaviour-tree node and its blackboard.
    /// </summary>
    [Serializable]
    public class SharedFix64 : SharedValue<Fix64>
    {
    }
}
