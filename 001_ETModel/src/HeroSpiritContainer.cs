using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 英魂: a role's hero spirits, each under the UID of its id (plan * 10000 + config id), with the
    /// totals of each plan (attributes, achieve, achieve by chapter) kept once Bind runs
    /// (HeroSpiritContainerExtension.Awake); from then on every spirit that comes in or goes out goes
    /// through BindProxy (bound by RoleComponent.Load).
    /// </summary>
    public class HeroSpiritContainer : ABindContainer<HeroSpiritContainer, HeroSpiritEns>
    {
        public override string DataKey => RedisConst.KEY_USER_HEROSPIRIT;

        private readonly Dictionary<int, DData> totalAttrs = new Dictionary<int, DData>();
        private readonly Dictionary<int, int> totalAchieves = new Dictionary<int, int>();
        private readonly Dictionary<int, Dictionary<int, int>> chapterAchieves = new Dictionary<int, Dictionary<int, int>>();

        public HeroSpiritContainer(DDomain domain, DData db) : base(domain, db)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return HeroSpiritEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// Works the totals out again from the spirits held now.
        /// </summary>
        protected override void OnBind()
        {
            this.totalAttrs.Clear();
            this.totalAchieves.Clear();
            this.chapterAchieves.Clear();
        }

        public HeroSpiritEns Get(int id)
        {
            return this.Query<HeroSpiritEns>(RadixHelper.UID(id));
        }

        public bool Remove(int id)
        {
            return this.Remove(RadixHelper.UID(id));
        }

        /// <summary>
        /// The attributes the plan's spirits add up to (the bag BindProxy adds to and takes from).
        /// </summary>
        public DData GetTotalAttr(int plan)
        {
            if (!this.totalAttrs.TryGetValue(plan, out DData attr))
            {
                attr = new DData();
                this.totalAttrs[plan] = attr;
            }

            return attr;
        }

        public int GetTotalAchieve(int plan)
        {
            return this.totalAchieves.TryGetValue(plan, out int achieve) ? achieve : 0;
        }

        public void AddTotalAchieve(int plan, int value)
        {
            this.totalAchieves[plan] = this.GetTotalAchieve(plan) + value;
        }

        /// <summary>
        /// The plan's achieve by chapter (the dictionary BindProxy adds to and takes from).
        /// </summary>
        public Dictionary<int, int> GetChapterAchieveDict(int plan)
        {
            if (!this.chapterAchieves.TryGetValue(plan, out Dictionary<int, int> dict))
            {
                dict = new Dictionary<int, int>();
                this.chapterAchieves[plan] = dict;
            }

            return dict;
        }

        public int GetChapterAchieve(int plan, int chapter)
        {
            return this.GetChapterAchieveDict(plan).TryGetValue(chapter, out int achieve) ? achieve : 0;
        }
    }
}
