// Stand-in for the NPBehave library's Container (no registry serves the library): a node that
// runs child nodes and is told when one of them ends.
namespace NPBehave
{
    public abstract class Container : Node
    {
        protected readonly Node[] m_Children;

        protected Container(params Node[] children)
        {
            m_Children = children;
            foreach (Node child in children)
            {
                child.SetParent(this);
            }
        }

        public override void SetRoot(Root root)
        {
            base.SetRoot(root);
            foreach (Node child in m_Children)
            {
                child.SetRoot(root);
            }
        }

        public abstract void ChildStopped(Node child, bool success);
    }
}
