/*
 * Implements IReplWriter by sending REPL output to Log rather than the console: values and
 * formatted strings go to Info, exceptions to Error. Write and WriteLine behave the same, because
 * each call becomes its own log entry.
 */
using System;
using NLog;

namespace ETModel
{
    public class ReplLogWriter : IReplWriter
    {
        public void Write(object value)
        {
            // A null value throws here, because ToString is called on it.
            Log.Info(value.ToString());
        }

        public void Write(string value)
        {
            Log.Info(value);
        }
        
        public void Write(Exception exception)
        {
            Log.Error(exception);
        }

        public void Write(string format, params object[] args)
        {
            Log.Info(string.Format(format, args));
        }

        public void WriteLine(object value)
        {
            Log.Info(value.ToString());
        }

        public void WriteLine(string value)
        {
            Log.Info(value);
        }
        
        public void WriteLine(Exception exception)
        {
            Log.Error(exception);
        }

        public void WriteLine(string format, params object[] args)
        {
            Log.Info(string.Format(format, args));
        }
    }
}
