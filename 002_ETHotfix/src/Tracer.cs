using System;
using System.Collections.Generic;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Trace lines of the server's traffic, by kind; Inner is the commands between servers, named
    /// by IMSGID.
    /// </summary>
    public static partial class Tracer
    {
        public static readonly MessageTracer Inner = new MessageTracer("Inner", typeof (IMSGID));
    }

    /// <summary>
    /// Writes trace lines of one kind to the log's trace level, and names message ids by the
    /// constants of the class that holds them.
    /// </summary>
    public class MessageTracer
    {
        private readonly string kind;
        private readonly Dictionary<ushort, string> names = new Dictionary<ushort, string>();

        public MessageTracer(string kind, Type ids)
        {
            this.kind = kind;
            foreach (FieldInfo field in ids.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && field.FieldType == typeof (ushort))
                {
                    this.names.TryAdd((ushort) field.GetValue(null), field.Name);
                }
            }
        }

        /// <summary>
        /// The constant's name of the id, or the number where none has it.
        /// </summary>
        public string GetName(ushort msgId)
        {
            return this.names.TryGetValue(msgId, out string name) ? name : msgId.ToString();
        }

        public void Trace(string format, params object[] args)
        {
            Log.Trace($"[{this.kind}] {string.Format(format, args)}");
        }
    }
}
