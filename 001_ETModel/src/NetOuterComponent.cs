namespace ETModel
{
    /// <summary>
    /// The network that clients reach.
    /// </summary>
    public class NetOuterComponent : NetworkComponent
    {
    }
}
