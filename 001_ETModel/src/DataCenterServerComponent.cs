namespace ETModel
{
    /// <summary>
    /// The data center server: the global name registry in Redis.
    /// </summary>
    public class DataCenterServerComponent : SingleComponent<DataCenterServerComponent>
    {
    }
}
