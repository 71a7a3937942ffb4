/*
 * Keeps group-task state for a stacking theme: join, buy, daily, total and max counters under
 * mas-prefixed keys, plus two nested DData records for a run and a receipt. GetData/SetData read
 * and write those records whole.
 */
namespace ETModel
{
    public class MidAutumnStack : ThemeGroupTask
    {
        public int JoinTimes
        {
            get { return GetInt("masJoin"); }
            set { SetInt("masJoin", value); }
        }

        public int BuyTimes
        {
            get { return GetInt("masBuy"); }
            set { SetInt("masBuy", value); }
        }

        /// <summary>
        /// These keys use a mas prefix, not the ds/ts/ms/jt/bt keys that similar themes use.
        /// </summary>
        public int DailyScore
        {
            get { return GetInt("masDaily"); }
            set { SetInt("masDaily", value); }
        }

        public int TotalScore
        {
            get { return GetInt("masTotal"); }
            set { SetInt("masTotal", value); }
        }

        public int MaxScore
        {
            get { return GetInt("masMax"); }
            set { SetInt("masMax", value); }
        }

        /// <summary>
        /// The run is held as one DData value under masRun, and the setter replaces it whole.
        /// </summary>
        public DData Run
        {
            get { return GetData("masRun"); }
            set { SetData("masRun", value); }
        }

        public DData Receipt
        {
            get { return GetData("masReceipt"); }
            set { SetData("masReceipt", value); }
        }

        public MidAutumnStack(DContainer container, string index, DData db)
            : base(container, index, db)
        {
        }
    }
}
