namespace ETModel
{
    /// <summary>
    /// The admin operations of the loaded code, run by their operation number.
    /// </summary>
    public interface IAdminApi
    {
        ETTask<DData> Execute(int oper, DData args);
    }
}
