namespace ETModel
{
    /// <summary>
    /// A callback held as an object, so a token can register it and later remove that same one.
    /// </summary>
    public interface IAction
    {
        void Invoke();
    }
}
