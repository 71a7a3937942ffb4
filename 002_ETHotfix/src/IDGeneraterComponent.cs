/*
 * Hands out increasing long ids from a start value and skips any id held in a retain set. Get
 * steps past retained ids, GetAndRetain reserves the id it returns, and Retain adds or releases an
 * id by hand.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class IDGeneraterAwakeSystem : AwakeSystem<IDGeneraterComponent>
    {
        /// <summary>
        /// Forwards the framework's awake call so the counter starts at zero.
        /// </summary>
        public override void Awake(IDGeneraterComponent self)
        {
            self.Awake();
        }
    }

    [HideInHierarchy]
    public class IDGeneraterComponent : Component
    {
        private long m_Id; //当前id
        private long m_Start; //初始值
        private HashSet<long> m_RetainSet;

        public void Awake()
        {
            m_Id = 0;
            m_Start = 0;
        }

        protected override void OnDisposed()
        {
            m_RetainSet = null;
        }

        /// <summary>
        /// After InitStart(100), the first Get returns 101.
        /// </summary>
        public void InitStart(long start)
        {
            m_Id = start;
            m_Start = start;
        }

        public long Current => m_Id;        

        /// <summary>
        /// Example: current 5 with 6 retained returns 7.
        /// </summary>
        public long Get()
        {
            if (m_Id >= long.MaxValue)
            {
                // On reaching long.MaxValue, counting starts again from m_Start.
                m_Id = m_Start;
            }
            while(true)
            {
                // 当前id已经被用掉了+1
                ++m_Id;

                // 检查是否需要用以跳过的
                if(m_RetainSet != null && m_RetainSet.Contains(m_Id))
                {
                    // 当前的ID已经被截留了。重复上面的步骤
                    continue;
                }
                else
                {
                    break;
                }
            }
            return m_Id;
        }

        /// <summary>
        /// The returned id is reserved, so later Get calls skip it until Retain(key, false) frees
        /// it.
        /// </summary>
        public long GetAndRetain()
        {
            long retKey = this.Get();
            this.Retain(retKey);

            return retKey;
        }

        public void Retain(long key, bool isRetain = true)
        {
            if (isRetain)
            {
                // The set is created on the first retain only.
                if (m_RetainSet == null)
                    m_RetainSet = new HashSet<long>();
                m_RetainSet.Add(key);
            }
            else
            {
                if(m_RetainSet != null)
                    m_RetainSet.Remove(key);
            }
        }
    }
}
