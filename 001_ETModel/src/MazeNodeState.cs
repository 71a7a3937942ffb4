namespace ETModel
{
    /// <summary>
    /// 迷宫节点状态: a maze node's state (MazeNodeEns.NodeState). Active 1 and Close 4 are the numbers the node commands set; Default is a node not yet reached; Finish and Unchanged are guesses.
    /// </summary>
    public enum MazeNodeState
    {
        Default = 0,
        Active = 1,
        Finish = 2,
        Close = 4,
        Unchanged = 5,
    }
}
