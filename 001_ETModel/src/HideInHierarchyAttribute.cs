using System;

namespace ETModel
{
    /// <summary>
    /// Keeps a component out of the editor's entity hierarchy view; the server only carries the
    /// mark.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HideInHierarchyAttribute : Attribute
    {
    }
}
