using System;

namespace ETModel
{
    /// <summary>
    /// A role container whose entities, once Bind runs, go through BindProxy as they come in (true)
    /// or go out (false); the proxy (bound by RoleComponent.Load) keeps the container's indexes.
    /// </summary>
    public abstract class ABindContainer<TSelf, TEntity> : IRoleContainer
        where TSelf : ABindContainer<TSelf, TEntity>
        where TEntity : DEntity
    {
        public static Action<TSelf, TEntity, bool> BindProxy;

        private bool m_Bound;

        protected ABindContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override void OnAddEntity(DEntity entity, bool isRemove)
        {
            if (this.m_Bound)
            {
                BindProxy?.Invoke((TSelf)this, (TEntity)entity, !isRemove);
            }
        }

        /// <summary>
        /// Clears the indexes (OnBind), then builds them from the entities held now.
        /// </summary>
        public void Bind()
        {
            this.OnBind();
            this.m_Bound = true;
            foreach (DEntity entity in this.Values)
            {
                BindProxy?.Invoke((TSelf)this, (TEntity)entity, true);
            }
        }

        protected virtual void OnBind()
        {
        }
    }
}
