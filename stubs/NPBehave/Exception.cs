// Stand-in for the NPBehave library's exception type (no registry serves the library).
namespace NPBehave
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }
}
