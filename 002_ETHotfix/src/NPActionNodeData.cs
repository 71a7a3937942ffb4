namespace ETHotfix
{
    /// <summary>
    /// A tree file's action node: the running tree steps its action data (GetFunc2ToBeDone) on the
    /// battle's clock until it answers.
    /// </summary>
    [System.Serializable]
    public class NPActionNodeData : ANPNodeDataBase
    {
        public ANPActionData Action;

        public override NPBehave.Node CreateNode(ETRuntimeTree tree)
        {
            Action.OwnerRuntimeTree = tree;
            return new NPBehave.Action(Action.GetFunc2ToBeDone());
        }
    }
}
