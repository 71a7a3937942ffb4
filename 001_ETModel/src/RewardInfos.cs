using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 奖励汇总: what a role got in one action, the stackable items merged by class id (Rewards)
    /// and each made unit or equip by its IID (ExtRewards); exported to the client with the
    /// action's result.
    /// </summary>
    public class RewardInfos
    {
        public readonly Dictionary<int, RewardInfo> Rewards = new Dictionary<int, RewardInfo>();

        public readonly Dictionary<long, RewardInfo> ExtRewards = new Dictionary<long, RewardInfo>();

        public int Count => this.Rewards.Count + this.ExtRewards.Count;

        public void Add(int classId, long num, int magicType = 0)
        {
            if (this.Rewards.TryGetValue(classId, out RewardInfo info))
            {
                info.Num += num;
                return;
            }

            this.Rewards.Add(classId, RewardInfo.Create(classId, num, magicType));
        }

        public void Add(ItemType type, long num, int magicType = 0)
        {
            this.Add((int)type, num, magicType);
        }

        public void Add(long iid, int classId, long num, int magicType = 0)
        {
            this.Add(RewardInfo.Create(iid, classId, num, magicType));
        }

        public void Add(BonusInfo info, int magicType = 0)
        {
            this.Add(info.ClassId, info.Amount, magicType);
        }

        public void Add(RewardInfo info)
        {
            if (info.IID != 0)
            {
                this.ExtRewards[info.IID] = info;
                return;
            }

            this.Add(info.Id, info.Num, info.Magic);
        }

        public long GetAmount(int classId)
        {
            return this.Rewards.TryGetValue(classId, out RewardInfo info) ? info.Num : 0;
        }

        public void Remove(long iid)
        {
            this.ExtRewards.Remove(iid);
        }

        public void Clear()
        {
            this.Rewards.Clear();
            this.ExtRewards.Clear();
        }

        /// <summary>
        /// Every reward as data, one entry per reward under its order number (the draws read the
        /// entries' values; the keys are ours); cleared after unless told to keep them.
        /// </summary>
        public DData Export(bool clear = true)
        {
            DData data = new DData();
            this.Export(data, clear);
            return data;
        }

        /// <summary>
        /// As Export, into the given bag.
        /// </summary>
        public void Export(DData output, bool clear = true)
        {
            int n = 0;
            foreach (RewardInfo info in this.Rewards.Values)
            {
                output.Set((n++).ToString(), info.Export());
            }

            foreach (RewardInfo info in this.ExtRewards.Values)
            {
                output.Set((n++).ToString(), info.Export());
            }

            if (clear)
            {
                this.Clear();
            }
        }

        /// <summary>
        /// Done with: its rewards are dropped.
        /// </summary>
        public void Dispose()
        {
            this.Clear();
        }
    }
}
