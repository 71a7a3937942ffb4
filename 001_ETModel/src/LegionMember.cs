namespace ETModel
{
    /// <summary>
    /// A member of a legion under the role's guid; its data is the member profile the legion
    /// builds on join (the figure fields and "dist").
    /// </summary>
    public class LegionMember : ILegionEntity
    {
        public LegionMember(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        public string Guid => m_Index;

        /// <summary>
        /// The member's home server.
        /// </summary>
        public int Dist => GetInt("dist");

        public string Name => GetString(FigureType.Name);

        public int Level => GetInt(FigureType.Level);

        public long Power => GetLong(FigureType.MaxPower);

        /// <summary>
        /// 职务 (Post).
        /// </summary>
        public int Post
        {
            get => GetInt("post");	// key guessed
            set => SetInt("post", value);
        }

        public long JoinTime
        {
            get => GetLong("jt");	// key guessed
            set => SetLong("jt", value);
        }

        public long LastOnlineTime
        {
            get => GetLong(FigureType.LastOnlineTime);
            set => SetLong(FigureType.LastOnlineTime, value);
        }

        public long LastOfflineTime
        {
            get => GetLong(FigureType.LastOfflineTime);
            set => SetLong(FigureType.LastOfflineTime, value);
        }

        /// <summary>
        /// The member as a legion's view lists it.
        /// </summary>
        public LegionMemberFigure BuildMemberFigure()
        {
            return new LegionMemberFigure
            {
                Guid = this.Guid,
                Name = this.Name,
                Level = this.Level,
                Icon = GetInt(FigureType.Icon),
                Frame = GetLong(FigureType.Frame),
                Title = GetLong(FigureType.Title),
                Power = this.Power,
                Dist = this.Dist,
                Post = this.Post,
                JoinTime = this.JoinTime,
                OfflineTime = this.GetOfflineTimeAgo(),
            };
        }

        /// <summary>
        /// Seconds since the member went offline, at time (now when negative); 0 while online.
        /// </summary>
        public long GetOfflineTimeAgo(long time = -1)
        {
            if (this.LastOnlineTime > this.LastOfflineTime) return 0;
            return (time < 0 ? DateMgr.Game.Now : time) - this.LastOfflineTime;
        }
    }
}
