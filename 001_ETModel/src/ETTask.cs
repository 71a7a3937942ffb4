using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace ETModel
{
    internal enum AwaiterStatus : byte
    {
        Pending,
        Succeeded,
        Faulted,
    }

    /// <summary>
    /// A single-threaded awaitable: SetResult runs the continuation at once on the caller's thread.
    /// The fromPool flag of Create is accepted for the callers; tasks are not reused.
    /// </summary>
    [AsyncMethodBuilder(typeof (ETAsyncTaskMethodBuilder))]
    public class ETTask : ICriticalNotifyCompletion
    {
        private protected AwaiterStatus state;
        private protected ExceptionDispatchInfo exception;
        private Action callback;

        public static ETTask CompletedTask => new ETTask { state = AwaiterStatus.Succeeded };

        public static ETTask Create(bool fromPool = false)
        {
            return new ETTask();
        }

        public static ETTask<T> Create<T>(bool fromPool = false)
        {
            return new ETTask<T>();
        }

        public static ETTask<T> FromResult<T>(T result, bool fromPool = false)
        {
            ETTask<T> task = new ETTask<T>();
            task.SetResult(result);
            return task;
        }

        public ETTask GetAwaiter() => this;

        public bool IsCompleted => this.state != AwaiterStatus.Pending;

        public void GetResult()
        {
            this.exception?.Throw();
        }

        public void SetResult()
        {
            if (this.state != AwaiterStatus.Pending)
            {
                throw new InvalidOperationException("TaskT_TransitionToFinal_AlreadyCompleted");
            }

            this.state = AwaiterStatus.Succeeded;
            this.Continue();
        }

        public void SetException(Exception e)
        {
            if (this.state != AwaiterStatus.Pending)
            {
                throw new InvalidOperationException("TaskT_TransitionToFinal_AlreadyCompleted");
            }

            this.state = AwaiterStatus.Faulted;
            this.exception = ExceptionDispatchInfo.Capture(e);
            this.Continue();
        }

        private protected void Continue()
        {
            Action c = this.callback;
            this.callback = null;
            c?.Invoke();
        }

        public void OnCompleted(Action action)
        {
            this.UnsafeOnCompleted(action);
        }

        public void UnsafeOnCompleted(Action action)
        {
            if (this.state != AwaiterStatus.Pending)
            {
                action();
                return;
            }

            this.callback += action;
        }

        /// <summary>
        /// Runs the task without waiting for it; an exception it ends with is logged.
        /// </summary>
        public void Coroutine()
        {
            InnerCoroutine().Coroutine();
        }

        private async ETVoid InnerCoroutine()
        {
            await this;
        }
    }

    /// <summary>
    /// A task with a result; it is an ETTask too, so tasks of any result type can wait in one table.
    /// </summary>
    [AsyncMethodBuilder(typeof (ETAsyncTaskMethodBuilder<>))]
    public class ETTask<T> : ETTask
    {
        private T value;

        public static new ETTask<T> Create(bool fromPool = false)
        {
            return new ETTask<T>();
        }

        public new ETTask<T> GetAwaiter() => this;

        public new T GetResult()
        {
            this.exception?.Throw();
            return this.value;
        }

        public void SetResult(T result)
        {
            if (this.state != AwaiterStatus.Pending)
            {
                throw new InvalidOperationException("TaskT_TransitionToFinal_AlreadyCompleted");
            }

            this.state = AwaiterStatus.Succeeded;
            this.value = result;
            this.Continue();
        }
    }

    /// <summary>
    /// The return type of a fire-and-forget async method: an exception it throws is logged.
    /// </summary>
    [AsyncMethodBuilder(typeof (AsyncETVoidMethodBuilder))]
    public struct ETVoid
    {
        public void Coroutine()
        {
        }
    }
}
