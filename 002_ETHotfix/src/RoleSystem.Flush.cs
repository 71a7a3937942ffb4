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
            await Database.Instance.RemoveFieldsAsync(Redis.USER, self.DomainKey, self);
            await Database.Instance.SetRoleDataAsync(self.DomainKey, self.ExportToDbase());
        }
    }
}
