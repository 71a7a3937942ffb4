/*
 * Repeats an action by chaining one-shot delays on TimerComponent: Create schedules the first,
 * each Tick runs the action, logs anything it throws and schedules the next, and Dispose removes
 * the pending delay and clears the action.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// Runs an action every interval (ms, on TimerComponent) until disposed; an action that throws
    /// is logged and the scanner goes on.
    /// </summary>
    public sealed class Scanner : IDisposable
    {
        private readonly long interval;

        private Action action;

        private long timerId;

        private Scanner(long interval, Action action)
        {
            this.interval = interval;
            this.action = action;
        }

        public static Scanner Create(long interval, Action action)
        {
            Scanner scanner = new Scanner(interval, action);
            scanner.Next();
            return scanner;
        }

        private void Next()
        {
            this.timerId = TimerComponent.Instance.Delay(this.interval, this.Tick);
        }

        private void Tick()
        {
            try
            {
                this.action?.Invoke();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            // Checked after the call, so a Dispose made from inside the action ends the chain
            // instead of scheduling another delay.
            if (this.action != null)
            {
                this.Next();
            }
        }

        public void Dispose()
        {
            TimerComponent.Instance?.Remove(this.timerId);
            this.timerId = 0;
            this.action = null;
        }
    }
}
