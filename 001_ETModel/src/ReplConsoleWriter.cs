/*
 * Implements IReplWriter by writing straight to the console. Exceptions are printed in red and the
 * colour is then reset. The format overloads use composite formatting with the given arguments.
 */
using System;

namespace ETModel
{
    public class ReplConsoleWriter : IReplWriter
    {
        public void Write(object value)
        {
            Console.Write(value);
        }
        
        public void Write(Exception exception)
        {
            // The colour is set just before the exception is printed and reset just after, so
            // later output is back in the default colour.
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write(exception);
            Console.ResetColor();
        }

        public void Write(string value)
        {
            Console.Write(value);
        }
        
        public void Write(string format, params object[] args)
        {
            Console.Write(format, args);
        }

        public void WriteLine(object value)
        {
            Console.WriteLine(value);
        }
        
        public void WriteLine(Exception exception)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(exception);
            Console.ResetColor();
        }

        public void WriteLine(string value)
        {
            Console.WriteLine(value);
        }
        
        public void WriteLine(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }
    }
}
