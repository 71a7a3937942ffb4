using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The manager's web admin: Api is rebuilt on each hotfix load; Root runs internal calls,
    /// Agent the calls of the admin site; Users holds the accounts loaded so far, Tokens the
    /// logged-in ones by their token, Tasks the timed tasks by id.
    /// </summary>
    public class WebAdminComponent : SingleComponent<WebAdminComponent>
    {
        public IWebAdminApi Api;
        public AdminUser Root;
        public AdminUser Agent;
        public readonly Dictionary<string, AdminUser> Users = new Dictionary<string, AdminUser>();
        public readonly Dictionary<string, AdminUser> Tokens = new Dictionary<string, AdminUser>();
        public readonly Dictionary<long, AdminTask> Tasks = new Dictionary<long, AdminTask>();
    }
}
