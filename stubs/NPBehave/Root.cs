// Stand-in for the NPBehave library's Root (no registry serves the library): the top of a running
// tree, holding its blackboard and clock. It runs its child once; when the child ends, the tree
// ends and the given action is told whether it succeeded.
namespace NPBehave
{
    public class Root : Container
    {
        private readonly System.Action<bool> m_OnFinished;

        public new Blackboard Blackboard { get; }
        public new Clock Clock { get; }

        public Root(Blackboard blackboard, Clock clock, Node child, System.Action<bool> onFinished) : base(child)
        {
            Blackboard = blackboard;
            Clock = clock;
            m_OnFinished = onFinished;
            SetRoot(this);
        }

        protected override void DoStart()
        {
            m_Children[0].Start();
        }

        protected override void DoStop()
        {
            m_Children[0].Stop();
        }

        public override void ChildStopped(Node child, bool success)
        {
            Stopped(success);
            m_OnFinished?.Invoke(success);
        }
    }
}
