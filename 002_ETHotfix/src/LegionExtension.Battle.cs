using ETModel;

namespace ETHotfix
{
    public static partial class LegionExtension
    {
        /// <summary>
        /// The legion's new day (Update); forced, it runs again on a day it has already run, as if
        /// that day had just come.
        /// </summary>
        public static void UpdateDaily(this Legion self, long now, bool force)
        {
            if (force && self.Daily.Day == DateMgr.Game.GetLocalDay(now))
            {
                self.Daily.Day -= 1;
            }
            self.Update();
        }

        /// <summary>
        /// Why the legion can't be broken up now (null when it can): not while its war is being
        /// fought, as CheckQuit keeps its last member in.
        /// </summary>
        public static string CheckDismiss(this Legion self)
        {
            return self.HasPlayingWar() ? "Legion_War_In_Battle_Error" : null;
        }
    }
}
