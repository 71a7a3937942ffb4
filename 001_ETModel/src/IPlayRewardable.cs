namespace ETModel
{
    /// <summary>
    /// Marker: Gives its rewards for play progress.
    /// </summary>
    public interface IPlayRewardable
    {
    }
}
