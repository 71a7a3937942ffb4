using System;

namespace ETModel
{
    /// <summary>
    /// A reference count: the first-add action runs when it rises from zero, the zero action when
    /// releases bring it back to zero (it never goes below). Reset sets it without either action.
    /// </summary>
    public class RefCounter : Pool<RefCounter>
    {
        public int RefCount { get; private set; }

        private Action zeroAction;

        private Action firstAddAction;

        public void SetZeroAction(Action action)
        {
            this.zeroAction = action;
        }

        public void SetFistAddAction(Action action)
        {
            this.firstAddAction = action;
        }

        public void Retain(int count = 1)
        {
            bool first = this.RefCount <= 0;
            this.RefCount += count;
            if (first && this.RefCount > 0)
            {
                this.firstAddAction?.Invoke();
            }
        }

        public void Release(int count = 1)
        {
            if (this.RefCount <= 0)
            {
                return;
            }

            this.RefCount = Math.Max(0, this.RefCount - count);
            if (this.RefCount == 0)
            {
                this.zeroAction?.Invoke();
            }
        }

        public void Reset(int count = 0)
        {
            this.RefCount = count;
        }

        public void Clear()
        {
            this.RefCount = 0;
            this.zeroAction = null;
            this.firstAddAction = null;
        }

        public override void Dispose()
        {
            this.Clear();
            base.Dispose();
        }
    }
}
