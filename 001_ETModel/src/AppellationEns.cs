namespace ETModel
{
    /// <summary>
    /// 称号: a title the role holds, indexed by its FigureItemConfig id; Time is when a time-limited
    /// title expires (seconds).
    /// </summary>
    public class AppellationEns : IRoleEntity
    {
        // The keys are guessed.
        public int Time
        {
            get { return GetInt("t", 0); }
            set { SetInt("t", value); }
        }

        public AppellationType Type
        {
            get { return (AppellationType)GetInt("tp", 0); }
            set { SetInt("tp", (int)value); }
        }

        public AppellationEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
    }
}
