// Stand-in for the NPBehave library's nodes (no registry serves the library): the base of every
// node of a running tree. A node is started, answers once that it succeeded or failed (Stopped),
// and can be stopped early; its container is told of its answer.
namespace NPBehave
{
    public abstract class Node
    {
        public Root RootNode { get; private set; }
        public Container ParentNode { get; private set; }
        public bool IsActive { get; private set; }

        public Clock Clock => RootNode.Clock;
        public Blackboard Blackboard => RootNode.Blackboard;

        public virtual void SetRoot(Root root)
        {
            RootNode = root;
        }

        public void SetParent(Container parent)
        {
            ParentNode = parent;
        }

        public void Start()
        {
            IsActive = true;
            DoStart();
        }

        /// <summary>
        /// Asks a running node to end early; it answers (as failed) through Stopped.
        /// </summary>
        public void Stop()
        {
            if (IsActive)
            {
                DoStop();
            }
        }

        protected abstract void DoStart();

        protected abstract void DoStop();

        protected void Stopped(bool success)
        {
            IsActive = false;
            ParentNode?.ChildStopped(this, success);
        }
    }
}
