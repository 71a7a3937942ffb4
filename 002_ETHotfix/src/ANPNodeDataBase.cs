namespace ETHotfix
{
    /// <summary>
    /// The base of a behaviour tree's node data as the tree files hold it; BehaviourComponent lets
    /// the tree reader make every concrete kind of it.
    /// </summary>
    [System.Serializable]
    public abstract class ANPNodeDataBase
    {
    }
}
