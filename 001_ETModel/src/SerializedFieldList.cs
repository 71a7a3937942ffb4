using System;
using System.Collections.Generic;

namespace NPBehave
{
    /// <summary>
    /// A list field of a behaviour-tree node, kept as one serializable object.
    /// </summary>
    [Serializable]
    public class SerializedFieldList<T>
    {
        public List<T> List = new List<T>();

        public int Count => List.Count;
        public T this[int index] => List[index];
        public List<T>.Enumerator GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>
    /// A list field whose entries are references (shared values).
    /// </summary>
    [Serializable]
    public class SerializeReferenceList<T>
    {
        public List<T> List = new List<T>();

        public int Count => List.Count;
        public T this[int index] => List[index];
        public List<T>.Enumerator GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>
    /// Editor mark of a list field: the labels shown when it is empty and above it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializeFieldListAttribute : Attribute
    {
        public string EmptyLabel { get; set; }
        public string CustomLabel { get; set; }
    }

    /// <summary>
    /// Editor mark of a field kept by reference.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializeReferenceAttribute : Attribute
    {
    }
}
