namespace ETModel
{
    /// <summary>
    /// Components with this mark are saved with the entity that holds them.
    /// </summary>
    public interface ISerializeToEntity
    {
    }
}
