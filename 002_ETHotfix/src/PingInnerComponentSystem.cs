/*
 * Keeps a heartbeat on an inner session. Ping increments a counter and sends it as InnerPing. Pong
 * compares the echoed value: a match resets the failure count, and a third mismatch in a row
 * disposes the session with error 102004.
 */
using ETModel;
namespace ETHotfix
{
    
    public static class PingInnerComponentSystem
    {
        public static void Awake(this PingInnerComponent self)
        {
        }

        public static void Ping(this PingInnerComponent self)
        {
            ++self.Value;
            Session session = self.Entity as Session;
            // The value sent is the counter after incrementing, so the first ping carries 1.
            session.Send(new InnerPing() { Value = self.Value }, true);
        }

        public static void Pong(this PingInnerComponent self, int value)
        {
            if (self.Value == value)
            {
                self.FailTimes = 0;
                return;
            }

            ++self.FailTimes;

            // For example, if Value is 5 and three pongs in a row carry 4, FailTimes reaches 3 and
            // the session is closed. Any matching pong in between sets it back to 0.
            if (self.FailTimes >= 3)
            {
                Session session = self.Entity as Session;
                session.Error = 102004;
                session.Dispose();
            }
        }
    }
}
