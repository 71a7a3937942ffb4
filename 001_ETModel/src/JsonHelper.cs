namespace ETModel
{
    /// <summary>
    /// JSON to and from objects, by LitJson's JsonMapper (whose type caches DllHelper clears when
    /// the Hotfix reloads): public fields and properties, as the config data classes have them.
    /// </summary>
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return LitJson.JsonMapper.ToJson(obj);
        }

        public static T FromJson<T>(string json)
        {
            return LitJson.JsonMapper.ToObject<T>(json);
        }
    }
}
