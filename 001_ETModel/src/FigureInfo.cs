/*
 * Keeps a role's public figure as typed properties over the keyed values of its data bag, under
 * the data key "fi". Each getter reads its key with a default of 0, and each setter writes it
 * back, so the keys are the stored format. Some keys come from FigureType and others are literals
 * here. The literals "lon" and "loff" equal FigureType.LastOnlineTime and LastOfflineTime, so
 * readers using those constants see these values.
 */
namespace ETModel
{
    /// <summary>
    /// 角色形象: what others see of a role (name, level, icon, frame, title, powers, relics, shape)
    /// and its online times.
    /// </summary>
    public class FigureInfo : IRoleObject
    {
        /// <summary>
        /// The key this bag sits under among the role's data; renaming it leaves data saved under
        /// the old key unread.
        /// </summary>
        public override string DataKey
        {
            get { return "fi"; }
        }

        public FigureInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        public string Name
        {
            get { return GetString(FigureType.Name); }
            set { SetString(FigureType.Name, value); }
        }

        public long CreateTime
        {
            get { return GetLong(FigureType.CreateTime, 0); }
            set { SetLong(FigureType.CreateTime, value); }
        }

        public int DistId
        {
            get { return GetInt(FigureType.DistId, 0); }
            set { SetInt(FigureType.DistId, value); }
        }

        public int Level
        {
            get { return GetInt(FigureType.Level, 0); }
            set { SetInt(FigureType.Level, value); }
        }

        public int Icon
        {
            get { return GetInt(FigureType.Icon, 0); }
            set { SetInt(FigureType.Icon, value); }
        }

        public int Frame
        {
            get { return GetInt(FigureType.Frame, 0); }
            set { SetInt(FigureType.Frame, value); }
        }

        public int Title
        {
            get { return GetInt(FigureType.Title, 0); }
            set { SetInt(FigureType.Title, value); }
        }

        public int TitleLevel
        {
            // Stored under a literal key that FigureType does not list, so
            // FigureType.LegionMemberFigures does not include it.
            get { return GetInt("tl", 0); }
            set { SetInt("tl", value); }
        }

        public long MaxPower
        {
            // Stored under FigureType.MaxPower ("mpw"), the key LegionMember.Power reads a
            // member's power from.
            get { return GetLong(FigureType.MaxPower, 0); }
            set { SetLong(FigureType.MaxPower, value); }
        }

        public long PvpPower
        {
            // A separate literal key from MaxPower; writing one never changes the other.
            get { return GetLong("pp", 0); }
            set { SetLong("pp", value); }
        }

        //遗物: 形象值
        public int[] Relics
        {
            get { return GetIntArray("re"); }
            set { Set("re", value); }
        }

        public int Shape
        {
            get { return GetInt("sh", 0); }
            set { SetInt("sh", value); }
        }

        public int ZoneHero
        {
            get { return GetInt("zh", 0); }
            set { SetInt("zh", value); }
        }

        //上次上线时间
        public long LastOnlineTime
        {
            // Shares its key with FigureType.LastOnlineTime; LegionMember counts a member as
            // online while this is later than LastOfflineTime, e.g. on 100 and off 90 gives an
            // offline time of 0.
            get { return GetLong("lon", 0); }
            set { SetLong("lon", value); }
        }

        //上次下线时间
        public long LastOfflineTime
        {
            get { return GetLong("loff", 0); }
            set { SetLong("loff", value); }
        }

        //在线时间结算到
        public long LastOnlineBalance
        {
            get { return GetLong("lob", 0); }
            set { SetLong("lob", value); }
        }

        public long TotalOnlineTime
        {
            get { return GetLong("tot", 0); }
            set { SetLong("tot", value); }
        }

        public int DailyOnlineTime
        {
            get { return GetInt("dot", 0); }
            set { SetInt("dot", value); }
        }

        /// <summary>
        /// The figure as the figure service keeps it.
        /// </summary>
        public DData GetDData()
        {
            // Gives out what the base's GetReadOnlyData returns rather than this wrapper.
            return this.GetReadOnlyData();
        }
    }
}
