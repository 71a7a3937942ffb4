/*
 * Extension methods on ETModel.TohnoInfo that keep three status bits per chapter level. They write
 * those bits from a packed int, read them back, and count set bits per level, per chapter or
 * across all configured chapters. They also track a daily wipe-out counter and look up its per-use
 * cost.
 */
namespace ETHotfix
{
    public static class TohnoInfoExtension
    {
        public static void UpdateDaily(this ETModel.TohnoInfo self)
        {
            self.WipeOutCount = 0;
        }

        public static void SetTohnoBit(this ETModel.TohnoInfo self, int chapter, int level, int bit)
        {
            // All three slots are written, so this replaces the level's earlier state rather than
            // merging into it.
            for (int i = 0; i < 3; i++)
                self.SetStatBit(chapter, level, i, ETModel.BitsHelper.CheckBit(bit, i));
        }

        public static int GetTohnoStarByLevel(this ETModel.TohnoInfo self, int chapter, int level)
        {
            int countStat = 0;
            for (int i = 0; i < 3; i++)
                countStat += self.CheckStatBit(chapter, level, i) == true ? 1 : 0;
            return countStat;
        }

        public static int GetStatBitByChapter(this ETModel.TohnoInfo self, int chapter, int level)
        {
            int bit = 0;
            // Packs slot i into bit i, the reverse of SetTohnoBit for one level.
            for (int i = 0; i < 3; i++)
                ETModel.BitsHelper.SetBit(ref bit, i, self.CheckStatBit(chapter, level, i));
            return bit;
        }

        public static int GetTohnoStarByChapter(this ETModel.TohnoInfo self, int chapter)
        {
            // Levels are numbered 1 to 12, so a chapter totals at most 36, the threshold
            // ChecktMaxStar uses.
            int totalLevel = 12;
            int countStat = 0;
            for (int i = 1; i <= totalLevel; i++)
                countStat += GetTohnoStarByLevel(self, chapter, i);
            return countStat;
        }

        public static bool ChecktMaxStar(this ETModel.TohnoInfo self, int chapter)
        {
            return GetTohnoStarByChapter(self, chapter) >= 3*12;
        }

        public static int GetTohnoAllStarEx(this ETModel.TohnoInfo self)
        {
            int all = 0;
            // Sums over every chapter Id in the config table.
            foreach (var item in TohnoConfigCategory.Instance.Values)
            {
                all += GetTohnoStarByChapter(self, item.Id);
            }
            return all;
        }

        public static int GetTohonWipeOutCount(this ETModel.TohnoInfo self)
        {
            // Allows 10 uses between UpdateDaily resets; after 3 uses this returns 7.
            return 10 - self.WipeOutCount;
        }

        public static int GetTohonWipeOutDiamond(this ETModel.TohnoInfo self, int chapter)
        {
            int cost = 0;
            if (GetTohonWipeOutCount(self) > 0)
            {
                TohnoConfig _cfg = TohnoConfigCategory.Instance.Get(chapter);
                // WipeOutCount indexes the chapter's cost array, so the use after n earlier uses
                // costs WipeOut[n]. No remaining uses, a missing chapter or a short array gives 0.
                if(_cfg!=null && _cfg.WipeOut.Length > self.WipeOutCount )
                {
                    cost = _cfg.WipeOut[self.WipeOutCount];
                }
            }
            return cost;
        }
    }
}
