using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A play service an area theme switches: told when the theme starts, reloads, stops and
    /// resets.
    /// </summary>
    public interface IAreaThemeController
    {
        void OnStart(IAreaThemeHandler handler);
        void OnReload(IAreaThemeHandler handler);
        void OnStop(IAreaThemeHandler handler);
        void OnReset(IAreaThemeHandler handler);
    }
}
