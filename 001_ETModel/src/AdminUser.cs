using System;
using System.Security.Cryptography;
using System.Text;

namespace ETModel
{
    /// <summary>
    /// A web admin account, kept in the global Redis hash under its account name: privilege 100 is
    /// the top, 99 and above passes every permission check; Permission holds one bit per admin
    /// permission number. The password is kept only as its SHA-256 digest.
    /// </summary>
    public class AdminUser
    {
        public string Account;
        public string Name;
        public string Password;
        public int Privilege;
        public long Permission;
        public string Token;
        public string LastOper;
        public long LastOperTime;

        public static AdminUser Create(string account, string password, int privilege, long permission, string name)
        {
            return new AdminUser { Account = account, Password = Hash(password), Privilege = privilege, Permission = permission, Name = name };
        }

        /// <summary>
        /// The digest kept for a password; null for none (such a user can't log in).
        /// </summary>
        public static string Hash(string password)
        {
            return password == null ? null : Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
        }

        public static AdminUser Restore(string text)
        {
            DData data = DData.FromRedis(text);
            return new AdminUser
            {
                Account = data.QueryString("account"),
                Name = data.QueryString("name"),
                Password = data.QueryString("password"),
                Privilege = data.QueryInt("privilege"),
                Permission = data.QueryLong("permission"),
            };
        }

        public string ToRedis()
        {
            return new DData("account", this.Account, "name", this.Name, "password", this.Password, "privilege", this.Privilege, "permission", this.Permission).ToRedis();
        }

        /// <summary>
        /// What another admin may see of this account (no password, no token).
        /// </summary>
        public DData ExportForUser()
        {
            return new DData("account", this.Account, "name", this.Name, "privilege", this.Privilege, "permission", this.Permission, "lastOper", this.LastOper, "lastOperTime", this.LastOperTime);
        }

        public bool CheckPermission(int permission)
        {
            return BitsHelper.CheckBit(this.Permission, permission);
        }
    }
}
