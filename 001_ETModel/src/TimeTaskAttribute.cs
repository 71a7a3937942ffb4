using System;

namespace ETModel
{
    /// <summary>
    /// Marks an ATimeTask that runs on the servers of the app type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TimeTaskAttribute : Attribute
    {
        public AppType AppType { get; }

        public TimeTaskAttribute(AppType appType)
        {
            this.AppType = appType;
        }
    }
}
