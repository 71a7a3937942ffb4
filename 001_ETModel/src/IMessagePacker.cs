using System;

namespace ETModel
{
    /// <summary>
    /// Turns a message into the bytes of a packet body and back; the type comes from the opcode.
    /// </summary>
    public interface IMessagePacker
    {
        byte[] SerializeTo(object obj);

        object DeserializeFrom(Type type, byte[] bytes, int index, int count);
    }
}
