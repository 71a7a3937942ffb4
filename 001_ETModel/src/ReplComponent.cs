/*
 * Holds the REPL options for its owner and drops that reference when disposed.
 */
namespace ETModel
{
    public class ReplComponent : Component
    {
        public ReplOptions Options;

        protected override void OnDisposed()
        {
            base.OnDisposed();
            this.Options = null;
        }
    }
}
