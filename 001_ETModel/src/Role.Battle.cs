namespace ETModel
{
    /// <summary>
    /// The role's objects of the battle part.
    /// </summary>
    public partial class Role
    {
        /// <summary>
        /// 无人机
        /// </summary>
        public DroneContainer DroneContainer { get; private set; }

        /// <summary>
        /// The role's creation time as the logs show it.
        /// </summary>
        public string CreateTimeDesc => DateMgr.Game.GetTimeDesc(this.CreateTime, "yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// Builds the battle part's objects from the role's data (called by Import).
        /// </summary>
        private void ImportBattle(DData data)
        {
            this.DroneContainer = this.AddDContainer(new DroneContainer(this, data));
        }
    }
}
