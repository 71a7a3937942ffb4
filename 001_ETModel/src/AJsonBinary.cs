namespace ETModel
{
    /// <summary>
    /// Base of the message data classes that write their own fields (in a fixed order) into the
    /// binary form, under the id of their [JsonBinary] attribute.
    /// </summary>
    public abstract class AJsonBinary<T> : Serializer.IBufferFormatter where T : AJsonBinary<T>, new()
    {
        public abstract void Serialize(BufferWriter writer);

        public abstract void Deserialize(BufferReader reader);
    }
}
