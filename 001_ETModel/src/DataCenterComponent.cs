namespace ETModel
{
    /// <summary>
    /// The game server's side of the data center: names, gift and share codes.
    /// </summary>
    public class DataCenterComponent : SingleComponent<DataCenterComponent>
    {
    }
}
