using ETModel;

namespace ETHotfix
{
    public static class JobTrialInfoExtension
    {
        /// <summary>
        /// The boxes taken in the trial of a job (1 to 4: Box1 to Box4); 0 for another job.
        /// </summary>
        public static int GetBoxLevel(this JobTrialInfo self, int job)
        {
            switch (job)
            {
                case 1: return self.Box1;
                case 2: return self.Box2;
                case 3: return self.Box3;
                case 4: return self.Box4;
                default: return 0;
            }
        }
    }
}
