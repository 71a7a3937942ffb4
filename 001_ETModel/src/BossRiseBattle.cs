/*
 * Theme subtype with no added members; it only forwards its constructor arguments.
 */
namespace ETModel
{
    public class BossRiseBattle : Theme
    {
        public BossRiseBattle(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
