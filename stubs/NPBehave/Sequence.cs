// Stand-in for the NPBehave library's Sequence (no registry serves the library): runs its children
// one after another; it fails at the first child that fails and succeeds when all have succeeded.
namespace NPBehave
{
    public class Sequence : Container
    {
        private int m_Current;

        public Sequence(params Node[] children) : base(children)
        {
        }

        protected override void DoStart()
        {
            m_Current = -1;
            StartNext();
        }

        protected override void DoStop()
        {
            m_Children[m_Current].Stop();
        }

        public override void ChildStopped(Node child, bool success)
        {
            if (success)
            {
                StartNext();
            }
            else
            {
                Stopped(false);
            }
        }

        private void StartNext()
        {
            if (++m_Current < m_Children.Length)
            {
                m_Children[m_Current].Start();
            }
            else
            {
                Stopped(true);
            }
        }
    }
}
