using System.Linq;

namespace ETModel
{
    /// <summary>
    /// The battle logs kept in the dist's battle log data, by log index.
    /// </summary>
    public class BattleLogDataContainer : AGameplayContainer
    {
        public override string DataKey => BattleLogData.SaveKey.Container;

        public BattleLogDataContainer(DDomain domain, DData db) : base(domain, db)
        {
        }

        public int Count => this.Keys.Count();

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new BattleLogDataEntity(this, index, entityDB, isDirty);
        }
    }
}
