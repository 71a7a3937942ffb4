namespace ETModel
{
    /// <summary>
    /// Sits on a session until it has authenticated; its timer closes the session if that takes
    /// too long. 0 is no timer.
    /// </summary>
    public class AuthComponent : Component
    {
        public long Timer;
    }
}
