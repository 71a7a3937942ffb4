using ETModel;

namespace ETHotfix
{
    public static class LegionWildRoarExtension
    {
        /// <summary>
        /// 狂猎日志: writes the wild roar item use (its text and the item's template id) to the
        /// legion's wild roar log (LegionWildRoarHandler, "p4"); the keys are guessed.
        /// </summary>
        public static void RecordWildRoar(this Legion self, string des, int tempId)
        {
            (SingleComponent<LegionComponent>.Instance.GetLogHandler("p4") as ALegionLogHandler)?.Write(self, new DData("des", des, "id", tempId));
        }

        /// <summary>
        /// Whether the role is in the legion's wild roar game while the race runs (it may not
        /// leave the legion then).
        /// </summary>
        public static bool HasPlayingWildRoar(this Legion self, string role)
        {
            WildRoarComponent wildRoar = SingleComponent<WildRoarComponent>.Instance;
            return self.LegionWildRoarInfo.Members?.Contains(role) == true
                    && wildRoar?.Data != null && WildRoarState.IsPlay(wildRoar.Data.Profile.State);
        }
    }
}
