// Stand-in for the NPBehave library's shared values (no registry serves the library): a value a
// node's field shares with the tree's blackboard. The library handles the plain types itself;
// the game registers a handle (ISharedValueHandle) for the types it adds.
using System;
using System.Collections.Generic;

namespace NPBehave
{
    [Serializable]
    public abstract class ASharedValue
    {
        public abstract Type ValueType { get; }

        public abstract void SetObjectValue(object value);
    }

    [Serializable]
    public abstract class SharedValue<T> : ASharedValue
    {
        public T Value;

        public override Type ValueType => typeof(T);

        public T GetValue()
        {
            return Value;
        }

        public override void SetObjectValue(object value)
        {
            Value = (T)value;
        }
    }

    public interface ISharedValueHandle
    {
        void SetTargetBlackboardUseBlackboardValue(ASharedValue blackboardValue, Blackboard blackboard, string key);

        ASharedValue AutoCreateBlackboardValueFromTValue<T>(T value);
    }

    public static class SharedValueHelper
    {
        private static readonly List<ISharedValueHandle> s_Handles = new List<ISharedValueHandle>();

        public static void RegisterSharedValueHandle(ISharedValueHandle handle)
        {
            lock (s_Handles)
            {
                if (!s_Handles.Contains(handle))
                {
                    s_Handles.Add(handle);
                }
            }
        }

        public static ASharedValue SetValue<T>(ASharedValue sharedValue, T value)
        {
            sharedValue.SetObjectValue(value);
            return sharedValue;
        }

        /// <summary>
        /// Writes a shared value into a blackboard: each registered handle is given the value
        /// (a handle writes only the types it knows).
        /// </summary>
        public static void SetBlackboardValue(ASharedValue sharedValue, Blackboard blackboard, string key)
        {
            foreach (ISharedValueHandle handle in Handles())
            {
                handle.SetTargetBlackboardUseBlackboardValue(sharedValue, blackboard, key);
            }
        }

        /// <summary>
        /// A shared value holding the given value, from the first handle that makes one; null if
        /// none does.
        /// </summary>
        public static ASharedValue CreateSharedValue<T>(T value)
        {
            foreach (ISharedValueHandle handle in Handles())
            {
                ASharedValue sharedValue = handle.AutoCreateBlackboardValueFromTValue(value);
                if (sharedValue != null)
                {
                    return sharedValue;
                }
            }
            return null;
        }

        private static ISharedValueHandle[] Handles()
        {
            lock (s_Handles)
            {
                return s_Handles.ToArray();
            }
        }
    }
}
