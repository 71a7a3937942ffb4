using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The REPL script global: scripts and reflection expressions of a session see its public
    /// members.
    /// </summary>
    public class Repl
    {
        public ReplContext Context { get; }

        public Repl(ReplContext context)
        {
            this.Context = context;
        }
    }
}
