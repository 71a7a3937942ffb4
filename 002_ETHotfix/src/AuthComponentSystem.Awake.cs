using ETModel;

namespace ETHotfix
{
    public static partial class AuthComponentSystem
    {
        /// <summary>
        /// How long a session may take to authenticate, in milliseconds, unless told otherwise.
        /// </summary>
        public const int Timeout = 10 * 1000;

        public static void Awake(this AuthComponent self)
        {
            self.Awake(Timeout);
        }

        /// <summary>
        /// Closes the session with 102014 unless the component is removed (authenticated) within
        /// timeout milliseconds.
        /// </summary>
        public static void Awake(this AuthComponent self, int timeout)
        {
            self.Timer = TimerComponent.Instance.Delay(timeout, self.OnTimeout);
        }
    }
}
