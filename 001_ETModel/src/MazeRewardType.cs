namespace ETModel
{
    /// <summary>
    /// The kind of a maze reward row (MazeRewardConfigCategory.GetConfig's type): Normal 2 and Elite 3 as CMD_MAZE_ASSISTANT reads them; Boss is a guess (5, the row of the maze's end).
    /// </summary>
    public enum MazeRewardType
    {
        Normal = 2,
        Elite = 3,
        Boss = 5,
    }
}
