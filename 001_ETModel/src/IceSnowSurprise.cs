/*
 * Theme subtype with no added members; its constructor only forwards arguments.
 */
namespace ETModel
{
    public class IceSnowSurprise : Theme
    {
        public IceSnowSurprise(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
