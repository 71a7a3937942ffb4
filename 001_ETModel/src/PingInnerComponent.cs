namespace ETModel
{
    /// <summary>
    /// Keep-alive of an inner session: the value of the last ping sent, and how many pongs in a
    /// row did not echo it.
    /// </summary>
    public class PingInnerComponent : Component
    {
        public int Value;

        public int FailTimes;
    }
}
