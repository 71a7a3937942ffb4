namespace ETHotfix
{
    public partial class UnitDisplayData
    {
        /// <summary>
        /// Takes the model; with isRecord it is also the model of the unit's ultimate (RecordModel),
        /// as the grown model is.
        /// </summary>
        public void RefreshConfigModel(string model, bool isRecord)
        {
            ConfigModel = model;
            if (isRecord)
            {
                RecordModel = model;
            }
        }
    }
}
