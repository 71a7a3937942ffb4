// Stand-in for the NPBehave library's Action task (no registry serves the library): only the
// answers a task's step gives, which the server's behaviour-tree nodes return.
namespace NPBehave
{
    public class Action
    {
        public enum Result
        {
            Success,
            Failed,
            Progress,
        }
    }
}
