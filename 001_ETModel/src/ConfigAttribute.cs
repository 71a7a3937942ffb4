using System;

namespace ETModel
{
    /// <summary>
    /// Marks a config table (an ACategory) for the loader, which finds it through the EventSystem
    /// scan. Type is the table's mask of where it serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigAttribute : Attribute
    {
        public int Type { get; }

        public ConfigAttribute()
        {
        }

        public ConfigAttribute(int type)
        {
            this.Type = type;
        }

        public ConfigAttribute(AppType type) : this((int) type)
        {
        }

        public ConfigAttribute(ConfigType type) : this((int) type)
        {
        }
    }
}
