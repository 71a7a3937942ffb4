using System;

namespace ETModel
{
    /// <summary>
    /// Marks an IPushHandler that serves a theme: ThemeType is the theme type it belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PushAttribute : Attribute
    {
        public EThemeType ThemeType { get; set; }
    }
}
