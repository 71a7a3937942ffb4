/*
 * Holds the settings for one card draw as a value type: draw counts and guarantee thresholds per
 * pool, a quality cap, flags, cost and record data, and optional extra prop weights. The
 * constructors fill only the normal and special fields and MaxQuality, each chaining to the
 * six-argument one. SetExtra, SetRecord and AddExtProp fill in the rest afterwards. Because this
 * is a struct, calling these setters on a copy leaves the original unchanged.
 */
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public struct DrawParam
    {
        //抽卡次数
        public int NormalTimes;
        public int NormalGuard;
        public int SpecialTimes;
        public int SpecialGuard;

        public int OrangeSSSProps; //定轨橙卡抽到必出道具
        public int OrangeSSSTimes;
        public int OrangeSSSGuard;

        public int OrangeSSTimes;
        public int OrangeSSGuard;

        public int DimmingTimes;
        public int DimmingGuard;

        public int SpecialCard;
        public int MaxQuality;
        public bool AccuPurple;
        public bool IsFree;
        public bool TaskSpecialTenDraw;
        public int[] TaskSpecialIndexArr;
        public HornType HornType;
        public int LogCamp;

        public int CostItem;
        public int CostNum;

        public int ThemeId;
        public long Version;

        public Dictionary<int, int> ExtProps;

        /// <summary>
        /// Leaves every special field at 0, so only the normal pool and the given quality cap are
        /// set.
        /// </summary>
        public DrawParam(int normalTimes, int normalGuard, int maxQuality) : this(normalTimes, normalGuard, 0, 0, 0, maxQuality)
        {
        }

        /// <summary>
        /// MaxQuality defaults to 3. For example, DrawParam(10, 1) gives NormalTimes 10,
        /// NormalGuard 1, special fields 0 and MaxQuality 3.
        /// </summary>
        public DrawParam(int normalTimes, int normalGuard) : this(normalTimes, normalGuard, 0, 0, 0, 3)
        {
        }

        public DrawParam(int normalTimes, int normalGuard, int specialTimes, int specialGuard, int specialCard) : this(normalTimes, normalGuard, specialTimes, specialGuard, specialCard, 3)
        {
        }

        public DrawParam(int normalTimes, int normalGuard, int specialTimes, int specialGuard, int specialCard, int maxQuality)
        {
            // Zeroing the whole struct first lets the constructor assign only six fields. Every
            // other field starts at 0, false or null.
            this = new DrawParam();
            this.NormalTimes = normalTimes;
            this.NormalGuard = normalGuard;
            this.MaxQuality = maxQuality;
            this.SpecialCard = specialCard;
            this.SpecialTimes = specialTimes;
            this.SpecialGuard = specialGuard;
        }

        public void SetExtra(int logCamp, HornType hornType = HornType.DrawPurple, bool isFree = false)
        {
            this.LogCamp = logCamp;
            this.HornType = hornType;
            this.IsFree = isFree;
        }

        public void SetRecord(int themeId, int costItem, int costNum, long version = 0)
        {
            this.ThemeId = themeId;
            this.CostItem = costItem;
            this.CostNum = costNum;
            this.Version = version;
        }

        /// <summary>
        /// Adds weight to the running total for id and creates the dictionary on first use. For
        /// example, AddExtProp(5, 10) then AddExtProp(5, 20) leaves ExtProps[5] at 30. Copies of
        /// the struct made after the dictionary exists share it, but copies made before do not.
        /// </summary>
        public void AddExtProp(int id, int weight)
        {
            if (this.ExtProps == null)
            {
                this.ExtProps = new Dictionary<int, int>();
            }

            if (!this.ExtProps.ContainsKey(id))
            {
                this.ExtProps[id] = 0;
            }

            this.ExtProps[id] += weight;
        }
    }
}
