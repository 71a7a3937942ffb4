namespace ETModel
{
    /// <summary>
    /// Marker: Has a free reward the player can claim.
    /// </summary>
    public interface IFreeRewardable
    {
    }
}
