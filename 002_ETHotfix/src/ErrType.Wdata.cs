/*
 * Adds the training camp's error keys to the shared partial ErrType, whose IsSuccess and
 * GetErrorDesc read any key from a reply.
 */
namespace ETHotfix
{
    /// <summary>
    /// The training camp's errors (TrainServiceProxy); each key is also the text key the client shows.
    /// </summary>
    public static partial class ErrType
    {
        /// <summary>
        /// Each value is its constant's own name by nameof, so renaming a constant also changes the
        /// key the client looks up.
        /// </summary>
        public const string Battle_Data_Expired = nameof(Battle_Data_Expired);
        public const string Battle_Load_Enemy_Fail = nameof(Battle_Load_Enemy_Fail);
        public const string Battle_No_Times = nameof(Battle_No_Times);
        public const string CastleTrainCamp_NoConfig = nameof(CastleTrainCamp_NoConfig);
        public const string CastleTrainCamp_NoJoin = nameof(CastleTrainCamp_NoJoin);
        public const string CastleTrainCamp_NoRoom = nameof(CastleTrainCamp_NoRoom);
        public const string InvalidArgument = nameof(InvalidArgument);
        public const string NotEnough_Material = nameof(NotEnough_Material);
        public const string Tips_AreaTrain_1 = nameof(Tips_AreaTrain_1);
        public const string Tips_AreaTrain_4 = nameof(Tips_AreaTrain_4);
    }
}
