/*
 * Builds two dictionaries once, in the static constructor, from every type in IMessage's assembly
 * that has a Message attribute and implements IMessage. It then answers lookups from opcode to
 * type and back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ETModel
{
    /// <summary>
    /// Maps each message class of the Model (an IMessage with a Message attribute) to its opcode
    /// and back.
    /// </summary>
    public static class OpcodeTypes
    {
        private static readonly Dictionary<ushort, Type> types = new Dictionary<ushort, Type>();
        private static readonly Dictionary<Type, ushort> opcodes = new Dictionary<Type, ushort>();

        static OpcodeTypes()
        {
            foreach (Type type in typeof (IMessage).Assembly.GetTypes())
            {
                MessageAttribute attribute = type.GetCustomAttribute<MessageAttribute>(false);
                if (attribute == null || !typeof (IMessage).IsAssignableFrom(type))
                {
                    continue;
                }

                // Add throws on a repeated opcode, so two message classes sharing one opcode make
                // the static constructor fail.
                types.Add(attribute.Opcode, type);
                opcodes.Add(type, attribute.Opcode);
            }
        }

        public static ushort GetOpcode(Type type)
        {
            // Unknown types give 0, and unknown opcodes give null.
            return opcodes.TryGetValue(type, out ushort opcode) ? opcode : (ushort) 0;
        }

        public static Type GetType(ushort opcode)
        {
            return types.TryGetValue(opcode, out Type type) ? type : null;
        }
    }
}
