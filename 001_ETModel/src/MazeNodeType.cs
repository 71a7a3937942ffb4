namespace ETModel
{
    /// <summary>
    /// 迷宫节点类型: the kind of a maze node (MazeNodeEns.NodeType). Battle 2, Pub 5 and SecretShop 6 are the numbers the node commands check; Boss 7 is the other type they take for a battle (CMD_MAZE_HOSPITAL_POINT); Remains is a guess.
    /// </summary>
    public enum MazeNodeType
    {
        Remains = 1,
        Battle = 2,
        Pub = 5,
        SecretShop = 6,
        Boss = 7,
    }
}
