/*
 * Draw-task theme that adds a draw pool number under dp and a draw count under dc to the state of
 * ThemeDrawTask.
 */
namespace ETModel
{
    public class IceSnowDraw : ThemeDrawTask
    {
        public int DrawPool
        {
            get { return GetInt("dp"); }
            set { SetInt("dp", value); }
        }

        public int DrawCount
        {
            get { return GetInt("dc"); }
            set { SetInt("dc", value); }
        }

        public IceSnowDraw(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
