/*
 * Marks a method with an admin operation and the server app type it belongs to. The one-argument
 * constructor defaults to AppType.AllServer, and both values are fixed at construction.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// Admin管理工具的存档
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AdminApiAttribute : Attribute
    {
        public AppType AppType { get; private set; }
        public AdminOper Oper { get; private set; }

        public AdminApiAttribute(AdminOper oper) : this(oper, AppType.AllServer) { }

        public AdminApiAttribute(AdminOper oper, AppType appType)
        {
            Oper = oper;
            AppType = appType;
        }
    }
}
