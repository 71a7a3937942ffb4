/*
 * Builders that let async methods return ETTask, ETTask<T> or ETVoid. Create makes the task the
 * method hands back, Start runs the state machine at once on the calling thread up to its first
 * incomplete await, and each await registers MoveNext as the awaited object's continuation. A
 * finished method completes its task through SetResult or SetException. An ETVoid method has no
 * task, so its exceptions go to the log instead.
 */
using System;
using System.Runtime.CompilerServices;

namespace ETModel
{
    public struct ETAsyncTaskMethodBuilder
    {
        private ETTask task;

        /// <summary>
        /// Each call of an async ETTask method gets a fresh task here, and Task then returns that
        /// same task to the caller.
        /// </summary>
        public static ETAsyncTaskMethodBuilder Create() => new ETAsyncTaskMethodBuilder { task = new ETTask() };

        public ETTask Task => this.task;

        public void SetException(Exception exception) => this.task.SetException(exception);

        public void SetResult() => this.task.SetResult();

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            // MoveNext resumes the method after the await; with ETTask it runs synchronously
            // inside whatever call completes the awaited task.
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        /// <summary>
        /// Left empty: the builder keeps no reference to the state machine beyond the continuation
        /// delegates.
        /// </summary>
        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }

    /// <summary>
    /// Mirrors the builder above, but stores the method's return value through SetResult(T).
    /// </summary>
    public struct ETAsyncTaskMethodBuilder<T>
    {
        private ETTask<T> task;

        public static ETAsyncTaskMethodBuilder<T> Create() => new ETAsyncTaskMethodBuilder<T> { task = new ETTask<T>() };

        public ETTask<T> Task => this.task;

        public void SetException(Exception exception) => this.task.SetException(exception);

        public void SetResult(T result) => this.task.SetResult(result);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }

    public struct AsyncETVoidMethodBuilder
    {
        public static AsyncETVoidMethodBuilder Create() => new AsyncETVoidMethodBuilder();

        /// <summary>
        /// Always the default value; ETVoid carries no state for a caller to await.
        /// </summary>
        public ETVoid Task => default;

        /// <summary>
        /// An ETVoid method has no task to fault, so an exception escaping it is logged and goes no
        /// further.
        /// </summary>
        public void SetException(Exception exception) => Log.Error(exception);

        public void SetResult()
        {
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
                where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }
}
