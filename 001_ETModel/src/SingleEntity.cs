namespace ETModel
{
    /// <summary>
    /// An entity of which one instance serves the process: the last one created is Instance.
    /// </summary>
    public abstract class SingleEntity<T> : Entity where T : SingleEntity<T>
    {
        public static T Instance { get; private set; }

        protected SingleEntity()
        {
            Instance = (T) this;
        }

        public override void Dispose()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            base.Dispose();
        }
    }
}
