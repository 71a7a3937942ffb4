using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The hive data platform's front end: it keeps the component its load hands it.
    /// </summary>
    public static class HA
    {
        private static HiveDataComponent component;

        public static void Load(HiveDataComponent self)
        {
            component = self;
        }
    }
}
