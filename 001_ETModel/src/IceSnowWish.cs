/*
 * Wish theme whose only added state is the selected bonus, stored under the key sb.
 */
namespace ETModel
{
    public class IceSnowWish : Theme
    {
        public int SelectBonus
        {
            get { return GetInt("sb"); }
            set { SetInt("sb", value); }
        }

        public IceSnowWish(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
