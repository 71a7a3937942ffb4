using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A bullet chat room's handler: checks a role's comment, sends it, and takes one from another
    /// server.
    /// </summary>
    public interface IBulletChatHandler
    {
        int Room { get; }

        string Check(Role role, BulletChat chat);

        void Send(Role role, BulletChat chat);

        void Receive(int dist, BulletChat chat);
    }
}
