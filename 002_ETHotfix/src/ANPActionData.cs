using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// The work of a behaviour-tree action node, read from the tree's data. The tree that runs it
    /// sets OwnerRuntimeTree and calls the step GetFunc2ToBeDone gives each tick: the argument
    /// tells whether the tree is stopping, the answer whether the step succeeded, failed or goes on.
    /// </summary>
    [System.Serializable]
    public abstract class ANPActionData
    {
        [Newtonsoft.Json.JsonIgnore]
        public ETRuntimeTree OwnerRuntimeTree;

        [Newtonsoft.Json.JsonIgnore]
        public System.Func<bool, Action.Result> Func2;

        public virtual System.Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            return Func2;
        }
    }
}
