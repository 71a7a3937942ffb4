/*
 * Container of a legion's red packets, stored under the key redpackets, which creates every child
 * entry as a LegionRedPacket bound to this container.
 */
namespace ETModel
{
    /// <summary>
    /// 战队红包
    /// </summary>
    public class LegionRedPackets : ILegionContainer
    {
        public override string DataKey { get { return "redpackets"; } }
        public LegionRedPackets(DDomain domain, DData db, bool isDirty = true, bool fromDomain = true) : base(domain, db, isDirty, fromDomain)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new LegionRedPacket(this, index, entityDB, true);
        }
    }
}
