namespace ETModel
{
    /// <summary>
    /// The hive data platform's component on this server; its systems hand it to HA.
    /// </summary>
    public class HiveDataComponent : SingleComponent<HiveDataComponent>
    {
    }
}
