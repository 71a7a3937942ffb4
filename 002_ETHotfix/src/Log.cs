namespace ETHotfix
{
    /// <summary>
    /// The Hotfix's name for ETModel.Log, so that Log in the Hotfix means the server's log even
    /// where another library with a Log (NPBehave) is in use.
    /// </summary>
    public static class Log
    {
        public static void Trace(string message) => ETModel.Log.Trace(message);

        public static void Debug(string message) => ETModel.Log.Debug(message);

        public static void Info(string message) => ETModel.Log.Info(message);

        public static void Warning(string message) => ETModel.Log.Warning(message);

        public static void Error(string message) => ETModel.Log.Error(message);

        public static void Error(System.Exception e) => ETModel.Log.Error(e);

        public static void Fatal(System.Exception e) => ETModel.Log.Fatal(e);

        public static void Event(string kind, string message) => ETModel.Log.Event(kind, message);

        public static void Event(string message) => ETModel.Log.Event(message);

        public static void EventYellow(string message) => ETModel.Log.EventYellow(message);

        public static void EventRed(string message) => ETModel.Log.EventRed(message);

        public static void EventBlue(string message) => ETModel.Log.EventBlue(message);
    }
}
