namespace ETHotfix
{
    /// <summary>
    /// The base of a behaviour tree's node data as the tree files hold it; BehaviourComponent lets
    /// the tree reader make every concrete kind of it. ETRuntimeTree.StartRoot makes the running
    /// nodes of its tree from it (CreateNode).
    /// </summary>
    [System.Serializable]
    public abstract class ANPNodeDataBase
    {
        public abstract NPBehave.Node CreateNode(ETRuntimeTree tree);
    }
}
