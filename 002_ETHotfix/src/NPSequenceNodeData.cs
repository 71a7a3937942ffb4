using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// A tree file's sequence: its children run one after another until one fails.
    /// </summary>
    [System.Serializable]
    public class NPSequenceNodeData : ANPNodeDataBase
    {
        public List<ANPNodeDataBase> Children = new List<ANPNodeDataBase>();

        public override NPBehave.Node CreateNode(ETRuntimeTree tree)
        {
            return new NPBehave.Sequence(Children.ConvertAll(child => child.CreateNode(tree)).ToArray());
        }
    }
}
