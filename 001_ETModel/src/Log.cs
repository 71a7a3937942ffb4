/*
 * Sends the server's log calls to one NLog logger named "Server", created once when the class is
 * first used. When NLog has loaded no configuration, a console-only configuration is installed
 * first so that messages still have a target. Each method maps to one NLog level.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace ETModel
{
    /// <summary>
    /// The server's log, on NLog: to the console, and to the file named by NLog.config where one
    /// sits beside the program.
    /// </summary>
    public static class Log
    {
        private static readonly Logger logger = CreateLogger();

        private static Logger CreateLogger()
        {
            // The configuration is null when NLog loaded none; a configuration that was loaded is
            // left as it is.
            if (LogManager.Configuration == null)
            {
                LoggingConfiguration config = new LoggingConfiguration();
                config.AddRuleForAllLevels(new ConsoleTarget("console") { Layout = "${longdate} ${level:uppercase=true} ${message}" });
                LogManager.Configuration = config;
            }

            return LogManager.GetLogger("Server");
        }

        public static void Trace(string message) => logger.Trace(message);

        public static void Debug(string message) => logger.Debug(message);

        public static void Info(string message) => logger.Info(message);

        public static void Warning(string message) => logger.Warn(message);

        public static void Error(string message) => logger.Error(message);

        /// <summary>
        /// ToString carries the exception's type, message and stack trace into the one log line.
        /// </summary>
        public static void Error(Exception e) => logger.Error(e.ToString());

        public static void Fatal(Exception e) => logger.Fatal(e.ToString());

        /// <summary>
        /// A business event: its kind, then what happened.
        /// </summary>
        public static void Event(string kind, string message) => logger.Info($"[{kind}] {message}");

        public static void Event(string message) => logger.Info(message);

        /// <summary>
        /// The colour in these names sets no colour: Red logs at Warn, Yellow and Blue at Info,
        /// like Event.
        /// </summary>
        public static void EventYellow(string message) => logger.Info(message);

        public static void EventRed(string message) => logger.Warn(message);

        public static void EventBlue(string message) => logger.Info(message);
    }
}
