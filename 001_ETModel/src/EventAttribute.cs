using System;

namespace ETModel
{
    /// <summary>
    /// Marks an AEvent class as a handler of the named event; EventSystem.Run(name, ...) runs them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EventAttribute : Attribute
    {
        public string Type { get; }

        public EventAttribute(string type)
        {
            this.Type = type;
        }
    }
}
