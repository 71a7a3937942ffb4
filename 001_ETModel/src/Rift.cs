/*
 * Theme subtype with no added members; its constructor only passes arguments on.
 */
namespace ETModel
{
    public class Rift : Theme
    {
        public Rift(DContainer container, string index, DData db)
           : base(container, index, db)
        {
        }
    }
}
