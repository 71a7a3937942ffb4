// Stand-in for the NPBehave library's log (no registry serves the library): its messages go to
// NLog, under the logger name "NPBehave", beside the server's own.
namespace NPBehave
{
    public static class Log
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetLogger("NPBehave");

        public static void Error(string message) => logger.Error(message);
    }
}
