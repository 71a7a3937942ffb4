using System;

namespace ETModel
{
    /// <summary>
    /// Marks an AAsyncEvent&lt;T&gt; class; EventSystem.RunAsync(T) awaits each of them in turn.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AsyncEventAttribute : Attribute
    {
    }
}
