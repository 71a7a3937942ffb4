using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 奖励: an amount of an item (ClassId) of a kind (Type), with the seed of a unit it makes and a
    /// rate (chance) where a reward table gives one. As data (a mail's attachment) it is
    /// {"id": classId, "num": amount}.
    /// </summary>
    public class BonusInfo
    {
        /// <summary>
        /// The kind of an item by its class id, from the item table (bound by the Hotfix, which holds
        /// the table); a bonus built from a class id alone asks it.
        /// </summary>
        public static Func<int, ItemType> TypeOf;

        private ItemType type;

        public ItemType Type => this.type != ItemType.None || TypeOf == null ? this.type : TypeOf(this.ClassId);

        public int ClassId { get; set; }

        public int Amount { get; set; }

        public long Seed { get; private set; }

        public float Rate { get; private set; }

        public static BonusInfo Build(ItemType type, int amount, int classId, long seed = 0, float rate = 0)
        {
            return new BonusInfo { type = type, Amount = amount, ClassId = classId, Seed = seed, Rate = rate };
        }

        public static BonusInfo Build(int classId, int amount = 1, long seed = 0, float rate = 0)
        {
            return Build(ItemType.None, amount, classId, seed, rate);
        }

        public BonusInfo Clone()
        {
            return (BonusInfo)this.MemberwiseClone();
        }

        private DData Export()
        {
            return Export(this.ClassId, this.Amount);
        }

        public static DData Export(int classId, int amount)
        {
            return new DData("id", classId, "num", amount);
        }

        /// <summary>
        /// Pairs of class id and amount, one after the other.
        /// </summary>
        public static DData[] Export(int[] pairs, string logFrom = null)
        {
            DData[] datas = new DData[pairs.Length / 2];
            for (int i = 0; i < datas.Length; ++i)
            {
                datas[i] = Export(pairs[i * 2], pairs[i * 2 + 1]);
            }

            return datas;
        }

        /// <summary>
        /// Class ids and their amounts in two arrays of one length (name: whose rows they are).
        /// </summary>
        public static DData[] Export(int[] classIds, int[] amounts, string name)
        {
            DData[] datas = new DData[classIds.Length];
            for (int i = 0; i < datas.Length; ++i)
            {
                datas[i] = Export(classIds[i], amounts[i]);
            }

            return datas;
        }

        public static DData[] Export(IList<BonusInfo> bonusInfos, string logFrom = null)
        {
            DData[] datas = new DData[bonusInfos.Count];
            for (int i = 0; i < datas.Length; ++i)
            {
                datas[i] = bonusInfos[i].Export();
            }

            return datas;
        }

        public static DData[] Export(IList<DData> datas)
        {
            DData[] result = new DData[datas.Count];
            datas.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// The bonus of classId first, then the others.
        /// </summary>
        public static DData[] Export(int classId, int amount, IList<BonusInfo> bonusInfos)
        {
            DData[] datas = new DData[bonusInfos.Count + 1];
            datas[0] = Export(classId, amount);
            for (int i = 0; i < bonusInfos.Count; ++i)
            {
                datas[i + 1] = bonusInfos[i].Export();
            }

            return datas;
        }

        private static BonusInfo Restore(DData data)
        {
            return Build(data.QueryInt("id"), data.QueryInt("num"));
        }

        public static List<BonusInfo> Restore(IList<DData> datas)
        {
            List<BonusInfo> list = new List<BonusInfo>(datas?.Count ?? 0);
            if (datas != null)
            {
                foreach (DData data in datas)
                {
                    list.Add(Restore(data));
                }
            }

            return list;
        }
    }
}
