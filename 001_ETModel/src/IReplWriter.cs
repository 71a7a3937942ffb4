using System;

namespace ETModel
{
    /// <summary>
    /// Where REPL output goes (the console or the log).
    /// </summary>
    public interface IReplWriter
    {
        void Write(object value);

        void Write(string value);

        void Write(Exception exception);

        void Write(string format, params object[] args);

        void WriteLine(object value);

        void WriteLine(string value);

        void WriteLine(Exception exception);

        void WriteLine(string format, params object[] args);
    }
}
