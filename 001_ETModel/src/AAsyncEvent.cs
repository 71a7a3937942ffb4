/*
 * Handle forwards the argument to the subclass's Run and returns its task.
 */
namespace ETModel
{
    public abstract class AAsyncEvent<T>
    {
        protected abstract ETTask Run(T arg);

        public ETTask Handle(T arg)
        {
            return this.Run(arg);
        }
    }
}
