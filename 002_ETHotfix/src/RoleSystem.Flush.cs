using ETModel;

namespace ETHotfix
{
    public static partial class RoleSystem
    {
        /// <summary>
        /// Saves the role: every object's data under the role's key and its DataKey (what
        /// Database.LoadRoleDataAsync reads back).
        /// </summary>
        public static ETTask FlushAsync(this Role self)
        {
            return Database.Instance.SetRoleDataAsync(self.DomainKey, self.ExportToDbase());
        }
    }
}
