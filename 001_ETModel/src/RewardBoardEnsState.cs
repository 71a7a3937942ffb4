namespace ETModel
{
    /// <summary>
    /// 悬赏任务状态 (RewardBoardEns.State). The numbers are guessed from the callers: an entry starts
    /// waiting (0, unset), accepting it sets it going.
    /// </summary>
    public enum RewardBoardEnsState
    {
        Idle = 0,
        Progress = 1,
    }
}
