using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
    /// <summary>
    /// A row of the account index: the account that owns the role RoleId on the server ServerId.
    /// Its _id is the server role id, the server id followed by the role id (as ModifyRoleAccount
    /// builds it for Maintain.UpdateServerIndex), so a role has one account.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ServerAccountToRole
    {
        public long Id { get; set; }

        public string Account { get; set; }

        public int ServerId { get; set; }

        public string RoleId { get; set; }

        public ServerAccountToRole()
        {
        }

        public ServerAccountToRole(string account, string roleId)
        {
            this.Account = account;
            this.RoleId = roleId;
        }
    }
}
