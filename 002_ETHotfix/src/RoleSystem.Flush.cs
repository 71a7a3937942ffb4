using ETModel;

namespace ETHotfix
{
    public static partial class RoleSystem
    {
        /// <summary>
        /// Saves the role: every object's data under the role's key and its DataKey (what
        /// Database.LoadRoleDataAsync reads back); the save merges each into its hash, so the fields
        /// removed since the last save (a legion left, an entity gone) are deleted from it first.
        /// </summary>
        public static async ETTask FlushAsync(this Role self)
        {
            foreach (var pair in self.TakeRemoved())
            {
                foreach (string field in pair.Value)
                {
                    await Redis.USER.RemoveHashAsync(RedisConst.GenerateKey(self.DomainKey, pair.Key), field);
                }
            }

            await Database.Instance.SetRoleDataAsync(self.DomainKey, self.ExportToDbase());
        }
    }
}
