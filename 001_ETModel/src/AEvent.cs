/*
 * Bases for events run synchronously, taking no argument or two.
 */
namespace ETModel
{
    public abstract class AEvent
    {
        public abstract void Run();
    }

    public abstract class AEvent<A, B>
    {
        public abstract void Run(A a, B b);
    }
}
