/*
 * Runs a batch of ETTasks side by side and resolves once all have finished. AddTask collects the
 * tasks before Run. Run starts each one through RunTask and awaits a shared completion task, and
 * each finished task lowers a pending counter. The component disposes itself when Run ends.
 * Disposal fires the OnComplete callbacks, returns the list to the pool and resolves a
 * still-pending wait with false.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class BattleMultipleTaskComponent : BattleComponent
    {
        private List<ETTask> m_Tasks;
        private int m_Count;
        private ETTask<bool> m_TCS;
        private System.Action onComplete;

        protected override void OnDisposed()
        {
            base.OnDisposed();

            // 取消需要执行OnComplete
            if (onComplete != null)
            {
                onComplete();
                onComplete = null;
            }

            // 清理task数组
            if (m_Tasks != null)
            {
                Pools.Release(m_Tasks);
                m_Tasks = null;
            }
            m_Count = 0;

            // 还没执行结束点返回值
            if (m_TCS != null)
            {
                var tcs = m_TCS;
                m_TCS = null;
                // Ends an interrupted Run with false. m_TCS is cleared first so a task finishing
                // later does nothing.
                tcs.SetResult(false);
            }
        }

        private async ETVoid RunTask(ETTask task, int index)
        {
            await task;
            // After dispose, or once the wait is already resolved, a late completion is ignored.
            if (IsDisposed || m_TCS == null)
            {
                return;
            }

            m_Count--;
            // The last task to finish resolves the wait with true; for example, three tasks take
            // m_Count from 3 to 2 to 1 to 0.
            if (m_Count <= 0)
            {
                var tcs = m_TCS;
                m_TCS = null;
                tcs.SetResult(true);
            }
        }

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="task"></param>
        public void AddTask(ETTask task)
        {
            if (m_TCS != null)
            {
                Log.Error("在任务进行时加入新的任务，请检查！");
                return;
            }

            if (m_Tasks == null)
            {
                m_Tasks = Pools.GetList<ETTask>();
            }

            m_Tasks.Add(task);
        }

        /// <summary>
        /// 执行
        /// </summary>
        public async ETTask<bool> Run()
        {
            bool succeedly = true;
            if (m_Tasks != null && m_Tasks.Count > 0)
            {
                m_TCS = ETTask<bool>.Create(false);
                m_Count = m_Tasks.Count;

                for (int i = 0; i < m_Tasks.Count; i++)
                {
                    RunTask(m_Tasks[i], i).Coroutine();
                }

                // If every task finished while it was being started, m_Count is already 0 and
                // there is nothing to await, so the result stays true.
                if (m_Count > 0)
                {
                    succeedly = await m_TCS;
                }
            }

            // With no tasks added, Run still disposes the component and returns true.
            this.Dispose();

            return succeedly;
        }

        /// <summary> 多选任务执行完后无论有无执行成功调用 </summary>
        public void OnComplete(System.Action action)
        {
            this.onComplete += action;
        }
    }
}
