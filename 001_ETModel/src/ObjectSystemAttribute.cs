using System;

namespace ETModel
{
    /// <summary>
    /// Marks a system class (AwakeSystem, LoadSystem, UpdateSystem, ...) for the EventSystem scan.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ObjectSystemAttribute : Attribute
    {
    }
}
