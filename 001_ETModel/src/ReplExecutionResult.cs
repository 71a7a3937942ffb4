/*
 * Holds the immutable outcome of one REPL command run: a status, an optional message and
 * exception, and the elapsed time. The constructor is private, so results come only from the
 * static factories, one per status. Each factory decides which fields are filled. Success has no
 * message or exception, Failed and TimedOut copy the exception's Message, and Canceled and
 * Rejected take a message from the caller.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// REPL 命令的统一执行结果。
    /// </summary>
    public sealed class ReplExecutionResult
    {
        /// <summary>执行状态。</summary>
        public ReplExecutionStatus Status { get; }

        /// <summary>供显示层使用的摘要消息。</summary>
        public string Message { get; }

        /// <summary>失败、超时或取消时保留的异常。</summary>
        public Exception Exception { get; }

        /// <summary>本次执行消耗的时间。</summary>
        public TimeSpan Elapsed { get; }

        /// <summary>成功状态的便捷访问器。</summary>
        public bool IsSuccess => Status == ReplExecutionStatus.Success;

        private ReplExecutionResult(ReplExecutionStatus status, string message, Exception exception, TimeSpan elapsed)
        {
            Status = status;
            Message = message;
            Exception = exception;
            Elapsed = elapsed;
        }

        /// <summary>创建成功结果。</summary>
        public static ReplExecutionResult Success(TimeSpan elapsed = default)
        {
            // When elapsed is omitted it defaults to TimeSpan.Zero.
            return new ReplExecutionResult(ReplExecutionStatus.Success, null, null, elapsed);
        }

        /// <summary>创建运行时失败结果。</summary>
        public static ReplExecutionResult Failed(Exception exception, TimeSpan elapsed)
        {
            // A null exception gives a null Message and a null Exception rather than throwing.
            return new ReplExecutionResult(ReplExecutionStatus.Failed, exception?.Message, exception, elapsed);
        }

        /// <summary>创建超时结果。</summary>
        public static ReplExecutionResult TimedOut(TimeoutException exception, TimeSpan elapsed)
        {
            return new ReplExecutionResult(ReplExecutionStatus.TimedOut, exception?.Message, exception, elapsed);
        }

        /// <summary>创建取消结果。</summary>
        public static ReplExecutionResult Canceled(string message, TimeSpan elapsed = default, Exception exception = null)
        {
            return new ReplExecutionResult(ReplExecutionStatus.Canceled, message, exception, elapsed);
        }

        /// <summary>创建提交拒绝结果。</summary>
        public static ReplExecutionResult Rejected(string message, TimeSpan elapsed = default)
        {
            // Rejected results never carry an exception.
            return new ReplExecutionResult(ReplExecutionStatus.Rejected, message, null, elapsed);
        }
    }
}
