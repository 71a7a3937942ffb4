using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Runs the operations on one key of one lock type one at a time, in the order they asked.
    /// </summary>
    public class CoroutineLockComponent : SingleEntity<CoroutineLockComponent>
    {
        private readonly Dictionary<CoroutineLockType, CoroutineLockQueueType> queueTypes = new Dictionary<CoroutineLockType, CoroutineLockQueueType>();

        public CoroutineLockQueueType Get(CoroutineLockType type)
        {
            if (!this.queueTypes.TryGetValue(type, out CoroutineLockQueueType queueType))
            {
                queueType = new CoroutineLockQueueType();
                this.queueTypes.Add(type, queueType);
            }

            return queueType;
        }

        public ETTask<CoroutineLock> Wait(CoroutineLockType type, long key, string name)
        {
            return this.Get(type).Wait(key, name);
        }
    }
}
