// Stand-in for the NPBehave library's Action task (no registry serves the library): a leaf node
// that runs a step (the server's behaviour-tree nodes give it) when it starts and then on each
// update of the tree's clock, until the step answers Success or Failed. Stopped early, the step is
// called once with true and the node fails.
namespace NPBehave
{
    public class Action : Node
    {
        public enum Result
        {
            Success,
            Failed,
            Progress,
        }

        private readonly System.Func<bool, Result> m_Step;

        public Action(System.Func<bool, Result> step)
        {
            m_Step = step;
        }

        protected override void DoStart()
        {
            Step();
            if (IsActive)
            {
                Clock.AddUpdateObserver(Step);
            }
        }

        protected override void DoStop()
        {
            Clock.RemoveUpdateObserver(Step);
            m_Step(true);
            Stopped(false);
        }

        private void Step()
        {
            Result result = m_Step(false);
            // The step may have stopped the tree (and so this node) itself.
            if (result == Result.Progress || !IsActive)
            {
                return;
            }
            Clock.RemoveUpdateObserver(Step);
            Stopped(result == Result.Success);
        }
    }
}
