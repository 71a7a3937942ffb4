/*
 * Outcome of a REPL run: success, failure, timeout, cancellation, rejection.
 */
namespace ETModel
{
    public enum ReplExecutionStatus
    {
        Success,
        Failed,
        TimedOut,
        Canceled,
        Rejected,
    }
}
