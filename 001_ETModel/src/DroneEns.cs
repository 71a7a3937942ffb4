namespace ETModel
{
    /// <summary>
    /// 无人机: one drone of the role, indexed by its class id (DroneConfig id): level, break level,
    /// star level, the time its stars may be reset again, and its four slots (1 to 4) filled for
    /// the next level-up.
    /// </summary>
    public class DroneEns : IRoleEntity
    {
        public static DroneEns Create(DContainer container, string index, DData db = null, bool isDirty = false)
        {
            return new DroneEns(container, index, db, isDirty);
        }

        public int ClassId { get; private set; }

        // The keys are guessed.
        public int Level
        {
            get { return GetInt("lv", 0); }
            set { SetInt("lv", value); }
        }

        public int BreakLevel
        {
            get { return GetInt("bk", 0); }
            set { SetInt("bk", value); }
        }

        public int StarLevel
        {
            get { return GetInt("st", 0); }
            set { SetInt("st", value); }
        }

        /// <summary>
        /// The time (seconds) from which the stars may be reset again.
        /// </summary>
        public int ResetTime
        {
            get { return GetInt("rt", 0); }
            set { SetInt("rt", value); }
        }

        public DroneEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        public bool CheckDroneSlot(int slot)
        {
            return GetBoolean("s" + slot, false);
        }

        public void SetDroneSlot(int slot, bool flag)
        {
            CompareSetBoolean("s" + slot, flag, false);
        }

        /// <summary>
        /// The drone's bag as saved.
        /// </summary>
        public DData GetDData()
        {
            return this.GetReadOnlyData();
        }

        protected override void OnCreated()
        {
            this.ClassId = int.TryParse(this.Index, out int id) ? id : 0;
        }
    }
}
