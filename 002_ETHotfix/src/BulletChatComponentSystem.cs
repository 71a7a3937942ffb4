using ETModel;

namespace ETHotfix
{
    public static class BulletChatComponentSystem
    {
        /// <summary>
        /// Empties the room (a cup's season starts or ends): the roles in it leave it.
        /// </summary>
        public static void Cleanup(this BulletChatComponent self, int room)
        {
            self.Rooms.Remove(room);
        }
    }
}
