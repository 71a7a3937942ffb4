namespace ETHotfix
{
    /// <summary>
    /// A kind of operation log record: LogBase&lt;T&gt;.Create() gives the record to write with its
    /// own Log(...).
    /// </summary>
    public abstract class LogBase<T> where T : LogBase<T>, new()
    {
        public static T Create()
        {
            return new T();
        }
    }
}
