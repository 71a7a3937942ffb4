using System;

namespace ETModel
{
    /// <summary>
    /// Binds a two-argument callback to its arguments as an IAction.
    /// </summary>
    public static class ActionWrapper
    {
        public static IAction Create<T1, T2>(Action<T1, T2> action, ref T1 arg1, ref T2 arg2)
        {
            return new ActionWrapper<T1, T2> { action = action, arg1 = arg1, arg2 = arg2 };
        }
    }

    public class ActionWrapper<T1, T2> : IAction
    {
        internal Action<T1, T2> action;
        internal T1 arg1;
        internal T2 arg2;

        public void Invoke()
        {
            this.action?.Invoke(this.arg1, this.arg2);
        }
    }
}
