namespace ETHotfix
{
    /// <summary>
    /// Training-camp constants TrainServiceProxy names that no other file holds: the camp key of
    /// its requests and responses, the task records it counts and the accepted draw counts.
    /// </summary>
    public static class GameConst
    {
        // Guessed from the callers: the key is the name in the lower case of the other request keys.
        public const string Camp = "camp";

        // Task record ids guessed (numbers no task id of the first commit uses).
        public const int AddTrainCampIntegral = 1241;
        public const int CostTrainCampMaterials_H = 1242;
        public const int GoTrainHigh = 1243;
        public const int Train_Pk = 1244;

        // Draw counts: the handlers draw num times and charge num times the unit cost.
        public const int DrawOne = 1;
        public const int DrawTen = 10;
    }
}
