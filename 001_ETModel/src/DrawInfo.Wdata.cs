namespace ETModel
{
    /// <summary>
    /// 训练营转盘: the counts of the training camp's low and high draws (TrainServiceProxy):
    /// draws in total, grand prizes won, and draws since the last grand prize.
    /// </summary>
    public partial class DrawInfo
    {
        // The keys are guessed.

        public int CastleTrainCampLowTotal
        {
            get { return GetInt("tclt", 0); }
            set { SetInt("tclt", value); }
        }

        public int CastleTrainCampLowPrizeNum
        {
            get { return GetInt("tclp", 0); }
            set { SetInt("tclp", value); }
        }

        public int CastleTrainCampLowTurnDraw
        {
            get { return GetInt("tcld", 0); }
            set { SetInt("tcld", value); }
        }

        public int CastleTrainCampHightTotal
        {
            get { return GetInt("tcht", 0); }
            set { SetInt("tcht", value); }
        }

        public int CastleTrainCampHightPrizeNum
        {
            get { return GetInt("tchp", 0); }
            set { SetInt("tchp", value); }
        }

        public int CastleTrainCampHightTurnDraw
        {
            get { return GetInt("tchd", 0); }
            set { SetInt("tchd", value); }
        }
    }
}
