namespace ETModel
{
    /// <summary>
    /// The state of one play service instance, kept by id in the play service components.
    /// </summary>
    public interface IPlayService
    {
        int Id { get; init; }
    }
}
