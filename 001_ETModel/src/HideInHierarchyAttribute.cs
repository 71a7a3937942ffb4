using System;

namespace ETModel
{
    /// <summary>
    /// Keeps a component out of the editor's entity hierarchy view; the server only carries the
    /// mark. Each file of a partial class may carry it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class HideInHierarchyAttribute : Attribute
    {
    }
}
