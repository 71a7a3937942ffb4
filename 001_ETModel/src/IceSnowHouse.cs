/*
 * Theme that holds a diamond count under dd. It also declares a static fragment value over key 0k
 * and a daily task count of 3.
 */
namespace ETModel
{
    public class IceSnowHouse : Theme
    {
        public static readonly FragmentValue DiamondTaskFlag = new FragmentValue("0k", 10);

        public const int DailyTaskCount = 3;

        public int Diamond
        {
            get { return GetInt("dd"); }
            set { SetInt("dd", value); }
        }

        public IceSnowHouse(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
