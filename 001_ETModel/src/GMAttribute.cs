using System;

namespace ETModel
{
    /// <summary>
    /// Tags a GM command class with what it acts on and the kind of operation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GMAttribute : Attribute
    {
        public GMType Type { get; }
        public Op Op { get; }

        public GMAttribute(GMType type, Op op)
        {
            this.Type = type;
            this.Op = op;
        }
    }

    public enum GMType
    {
        ROLE,
    }

    public enum Op
    {
        OP,
        DEBUG,
    }
}
