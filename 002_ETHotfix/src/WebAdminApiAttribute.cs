using System;

namespace ETHotfix
{
    /// <summary>
    /// Marks a web admin command (a WebAdminApi method, found by its name): the permission bit a
    /// user needs, whether it takes a transaction id so a repeat runs once, and the least seconds
    /// between two commands of one user (0 for no limit).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WebAdminApiAttribute : Attribute
    {
        public int Permission { get; private set; }
        public bool Idempotent { get; private set; }
        public int Frequency { get; set; }

        public WebAdminApiAttribute(int permission, bool idempotent = false)
        {
            Permission = permission;
            Idempotent = idempotent;
        }
    }
}
