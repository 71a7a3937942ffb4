namespace ETModel
{
    /// <summary>
    /// 奖励记录: an amount (Num) of an item (Id) a role got, with the unit or equip it made (IID and,
    /// for an equip, its star and level) and how it was got (Magic, a MagicType; 1 is not recorded).
    /// </summary>
    public class RewardInfo
    {
        /// <summary>
        /// The numbers are a guess, in order after the two the code shows (0 plain, 1 not recorded)
        /// and 3 (GloryJourneyInfoExtension, ExploreInfoExtension).
        /// </summary>
        public enum MagicType
        {
            None = 0,
            Hidden = 1,
            Mail = 2,
            CollectionDrop = 4,
            CollectionKeyExchange = 5,
            TransSkin = 6,
            // Guessed, after the others: the collections' attributes (PlayerExtension.RefreshAttr's magicType).
            Collection = 7,
        }

        public int Id { get; private set; }

        public long Num { get; set; }

        public long IID { get; private set; }

        public int Star { get; private set; }

        public int Level { get; private set; }

        /// <summary>
        /// The MagicType (as a number). The code reads it as MagicType too, which the enum's name
        /// takes; those reads are mended to Magic.
        /// </summary>
        public int Magic { get; private set; }

        public static RewardInfo Create(int id, long num, int magicType = 0)
        {
            return new RewardInfo { Id = id, Num = num, Magic = magicType };
        }

        public static RewardInfo Create(long iid, int id, long num, int magicType = 0)
        {
            return new RewardInfo { IID = iid, Id = id, Num = num, Magic = magicType };
        }

        public static RewardInfo CreateEquip(long iid, int classId, int star, int level)
        {
            return new RewardInfo { IID = iid, Id = classId, Num = 1, Star = star, Level = level };
        }

        /// <summary>
        /// {"ID", "Num"} as the draws read them, and the made item's "IID" (as the engram draw's
        /// entries), "star", "lv" and the "magic" where they are set (those keys are ours).
        /// </summary>
        public DData Export()
        {
            DData data = new DData("ID", this.Id, "Num", this.Num);
            if (this.IID != 0)
            {
                data.Set("IID", this.IID);
            }

            if (this.Star != 0)
            {
                data.Set("star", this.Star);
            }

            if (this.Level != 0)
            {
                data.Set("lv", this.Level);
            }

            if (this.Magic != 0)
            {
                data.Set("magic", this.Magic);
            }

            return data;
        }
    }
}
