using System;

namespace ETModel
{
    /// <summary>
    /// The type id a Serializer.IBufferFormatter class travels under inside the binary form; unique
    /// among all such classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class JsonBinaryAttribute : Attribute
    {
        public int Id { get; }

        public JsonBinaryAttribute(int id)
        {
            this.Id = id;
        }
    }
}
