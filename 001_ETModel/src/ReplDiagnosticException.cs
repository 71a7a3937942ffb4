using System;

namespace ETModel
{
    /// <summary>
    /// A REPL input error (unknown command, bad arguments, bad expression): only its message is
    /// printed.
    /// </summary>
    public class ReplDiagnosticException : Exception
    {
        public ReplDiagnosticException(string message) : base(message)
        {
        }
    }
}
