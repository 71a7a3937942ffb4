/*
 * Declares non-generic serializable subclasses of the NPBehave list wrappers for strings, ints,
 * floats and SharedFix3 references, giving fields such as AssignFloors a concrete list type.
 */
using System;
using NPBehave;
#pragma warning disable IDE1006
namespace ETHotfix
{
    [Serializable]
    public class StringList: SerializedFieldList<string>
    {

    }

    [Serializable]
    public class IntList : SerializedFieldList<int>
    {

    }

    [Serializable]
    public class FloatList : SerializedFieldList<float>
    {

    }

    [Serializable]
    public class VectorArray : SerializeReferenceList<SharedFix3>
    {

    }
}
