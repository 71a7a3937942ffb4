namespace ETModel
{
    /// <summary>
    /// 无人机: the role's drones (DroneEns), each under its class id.
    /// </summary>
    public class DroneContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_DRONE;

        public DroneContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return DroneEns.Create(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// The drone of that class id; with create, a missing one is added empty (level 0).
        /// </summary>
        public DroneEns GetDrone(int classId, bool create = false)
        {
            var ens = this.Query<DroneEns>(classId.ToString());
            if (ens == null && create)
            {
                ens = this.New(classId.ToString(), new DData()) as DroneEns;
            }
            return ens;
        }
    }
}
