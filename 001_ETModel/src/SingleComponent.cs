namespace ETModel
{
    /// <summary>
    /// A component of which one instance serves the process: the last one awakened is Instance.
    /// </summary>
    public abstract class SingleComponent<T> : Component where T : SingleComponent<T>
    {
        public static T Instance { get; private set; }

        protected SingleComponent()
        {
            Instance = (T) this;
            this.OnCreate();
        }

        /// <summary>
        /// Called once the instance is made and is Instance (PowerHelper keeps its reused team here).
        /// </summary>
        protected virtual void OnCreate()
        {
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
