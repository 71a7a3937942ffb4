namespace ETModel
{
    /// <summary>
    /// A proxy of one configured play service: loads it, answers its server commands and role
    /// commands, and talks to its area server.
    /// </summary>
    public interface IPlayServiceProxy
    {
        int Id { get; }
        int No { get; }
        int Service { get; }
        PlayServiceConfig Config { get; }
        IPlayService Provider { get; }

        ETTask LoadAsync();
        ETTask UnloadAsync();
        ETTask ResetAsync();
        void Reload();
        void Start();

        ETTask<DData> Invoke(ushort msgId, DData args);
        ETTask<DData> Invoke(ushort msgId, Role role, DData args);
        ETTask<DData> SendArea(ushort msgId, DData args);
    }
}
