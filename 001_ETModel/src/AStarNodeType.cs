namespace ETModel
{
    /// <summary>
    /// A node of an AStarPathComponent's grid; only Obstacle blocks. The numbers are guessed.
    /// </summary>
    public enum AStarNodeType
    {
        Normal = 0,
        Obstacle = 1,
        Road = 2,
    }
}
