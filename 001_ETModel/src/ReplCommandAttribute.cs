using System;

namespace ETModel
{
    /// <summary>
    /// Names a REPL command method of an AReplCommandProvider (overloads share a name). Immediate
    /// commands skip the session queue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ReplCommandAttribute : Attribute
    {
        public string Name { get; }

        public bool Immediate { get; set; }

        public ReplCommandAttribute(string name)
        {
            this.Name = name;
        }
    }
}
