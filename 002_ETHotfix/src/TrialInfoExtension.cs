using ETModel;

namespace ETHotfix
{
    public static class TrialInfoExtension
    {
        public static void Awake(this TrialInfo self)
        {
            // Nothing to set up: the trial's values are read from its data as they are.
        }
    }
}
