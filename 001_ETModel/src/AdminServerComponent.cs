namespace ETModel
{
    /// <summary>
    /// Sends admin operations to the servers of the cluster (the manager side of the web admin).
    /// </summary>
    public class AdminServerComponent : SingleComponent<AdminServerComponent>
    {
    }
}
