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
    }
}
