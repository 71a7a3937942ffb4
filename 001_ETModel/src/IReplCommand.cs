using System.Text;

namespace ETModel
{
    /// <summary>
    /// A REPL provider: the dispatcher hands it every input that starts with its Name.
    /// </summary>
    public interface IReplCommand
    {
        string Name { get; }

        ETTask Run(ReplContext context, ReplOptions options, string input);

        /// <summary>Appends its help text.</summary>
        void Collect(StringBuilder builder);
    }

    /// <summary>
    /// A provider whose inputs may run at once, beside the queued command (status, cancel).
    /// </summary>
    public interface IReplImmediateCommandMatcher
    {
        bool IsImmediate(string input);
    }
}
