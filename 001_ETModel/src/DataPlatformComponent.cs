namespace ETModel
{
    /// <summary>
    /// Holds the data platform client (set only while data acquisition is on) and the Scanner of
    /// its periodic records.
    /// </summary>
    public class DataPlatformComponent : SingleComponent<DataPlatformComponent>
    {
        public DataPlatformClient DA;
        public Scanner Scanner;
    }
}
