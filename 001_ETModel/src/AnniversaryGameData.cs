/*
 * Keeps per-stage camp assignments, total camp power and camp scores in the theme module's
 * key-value storage, under keys built from the stage plus either a guid or a camp number from 1 to
 * 4. Assign puts a new guid into the camp with the least total power and adds the guid's power to
 * that camp. AddScore adds positive scores to a valid camp, and ExportCamps copies the four scores
 * into a result.
 */
namespace ETModel
{
    public class AnniversaryGameData : ThemeModuleData
    {
        public const int CampCount = 4;
        public AnniversaryGameData(string index, DData data, bool markAsDirty = false) : base(index, data, markAsDirty)
        {
        }

        /// <summary>
        /// A value above zero means the guid already has a camp for this stage, and Assign relies
        /// on that.
        /// </summary>
        public int GetCamp(int stage, string guid)
        {
            return this.GetInt($"c{stage}_{guid}");
        }

        public long GetPower(int stage, int camp)
        {
            return this.GetLong($"p{stage}_{camp}");
        }

        public long GetScore(int stage, int camp)
        {
            return this.GetLong($"s{stage}_{camp}");
        }

        /// <summary>
        /// An assigned guid gets its stored camp back without adding power again. The strict
        /// less-than means ties go to the lowest camp number: with powers 5, 3, 3 and 7, camp 2 is
        /// chosen and the new power is added to it.
        /// </summary>
        public int Assign(int stage, string guid, long power)
        {
            int camp = this.GetCamp(stage, guid);
            if (camp > 0) return camp;
            camp = 1;
            long minPower = long.MaxValue;
            for (int i = 1; i <= CampCount; i++)
            {
                var total = this.GetPower(stage, i);
                if (total < minPower)
                {
                    minPower = total;
                    camp = i;
                }
            }
            this.CompareSetInt($"c{stage}_{guid}", camp);
            this.CompareSetLong($"p{stage}_{camp}", this.GetPower(stage, camp) + power);
            return camp;
        }

        public void AddScore(int stage, int camp, long score)
        {
            // Camps outside 1 to 4 and scores of zero or less are ignored.
            if (camp <= 0 || camp > CampCount || score <= 0) return;
            this.CompareSetLong($"s{stage}_{camp}", this.GetScore(stage, camp) + score);
        }

        public void ExportCamps(int stage, DData result)
        {
            for (int i = 1; i <= CampCount; i++)
            {
                result.SetLong($"camp{i}", this.GetScore(stage, i));
            }
        }
    }
}
