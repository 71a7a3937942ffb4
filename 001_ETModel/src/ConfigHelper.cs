using System.IO;

namespace ETModel
{
    /// <summary>
    /// Reads the config files in the Config folder beside the program. A table file is a JSON
    /// array with one object per row.
    /// </summary>
    public static class ConfigHelper
    {
        public static readonly string ConfigPath = Path.Combine(System.AppContext.BaseDirectory, "Config");

        private static string GetPath(string name, string extension)
        {
            return Path.Combine(ConfigPath, name + extension);
        }

        public static bool ExistText(string name, string extension = ".txt")
        {
            return File.Exists(GetPath(name, extension));
        }

        /// <summary>
        /// Null when the file is missing.
        /// </summary>
        public static string GetText(string name, string extension = ".txt")
        {
            string path = GetPath(name, extension);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// The rows of a table file, or null when the file is missing.
        /// </summary>
        public static DData[] GetDatas(string name, string extension = ".json")
        {
            string text = GetText(name, extension);
            if (text == null)
            {
                return null;
            }

            object[] rows = (object[]) Serializer.JsonText.Deserialize(text);
            return System.Array.ConvertAll(rows, row => (DData) row);
        }

        public static DData[] GetJsonDatas(string name)
        {
            return GetDatas(name);
        }
    }
}
