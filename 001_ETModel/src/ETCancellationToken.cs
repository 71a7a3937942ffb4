/*
 * A cancellation token that holds a list of callbacks. Register and Remove edit the list until
 * Cancel or Dispose sets it to null; after that, registrations are dropped and IsCancel reports
 * true.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Cancel runs every registered action once, in order; a token cancelled or disposed stays so.
    /// </summary>
    public class ETCancellationToken : IDisposable
    {
        private List<Action> actions = new List<Action>();

        private bool cancelled;

        public static ETCancellationToken Create(bool fromPool = false)
        {
            return new ETCancellationToken();
        }

        public void Register(Action callback)
        {
            // After Cancel or Dispose the list is null, so the callback is dropped and never run.
            this.actions?.Add(callback);
        }

        public void Remove(Action callback, bool all = false)
        {
            if (this.actions == null)
            {
                return;
            }

            if (all)
            {
                // With all, every registration equal to the callback is removed; otherwise only
                // the first one goes.
                this.actions.RemoveAll(a => a == callback);
                return;
            }

            this.actions.Remove(callback);
        }

        public void Register(IAction callback)
        {
            // Delegates made from callback.Invoke on the same object compare equal, so
            // Remove(IAction) finds this entry.
            this.Register(callback.Invoke);
        }

        public void Remove(IAction callback, bool all = false)
        {
            this.Remove(callback.Invoke, all);
        }

        public bool IsCancel()
        {
            return this.cancelled || this.actions == null;
        }

        public void Cancel()
        {
            if (this.IsCancel())
            {
                return;
            }

            this.cancelled = true;
            // The list is detached before any callback runs, so a callback that registers or
            // cancels again finds the token already cancelled.
            List<Action> list = this.actions;
            this.actions = null;
            foreach (Action action in list)
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        public void Dispose()
        {
            this.actions = null;
        }
    }
}
