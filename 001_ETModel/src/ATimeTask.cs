namespace ETModel
{
    /// <summary>
    /// A task run on each step of its scheduler; Setup sets the scheduler's time and step.
    /// </summary>
    public abstract class ATimeTask
    {
        protected TimeScheduler m_Scheduler;

        public abstract string Name { get; }

        protected abstract void Setup();

        protected abstract void OnStep(TimeScheduler scheduler);

        /// <summary>
        /// Makes the scheduler, lets Setup set it and starts it; a task whose Setup sets no time never runs.
        /// </summary>
        public void Start()
        {
            this.m_Scheduler = TimeScheduler.Create(this.Name).AddStepEvent(this.OnStep);
            this.Setup();
            this.m_Scheduler.Start(false);
        }

        public void Stop()
        {
            this.m_Scheduler?.Dispose();
            this.m_Scheduler = null;
        }
    }
}
