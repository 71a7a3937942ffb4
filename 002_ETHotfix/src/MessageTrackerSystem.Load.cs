using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class MessageTrackerAwakeSystem : AwakeSystem<MessageTrackerComponent>
    {
        public override void Awake(MessageTrackerComponent self)
        {
            MessageTrackerSystem.Awake(self);
        }
    }

    public static partial class MessageTrackerSystem
    {
        /// <summary>
        /// The tracked messages are resent once per interval (ms); the interval is a guess.
        /// </summary>
        public const int ScanInterval = 60 * 1000;

        /// <summary>
        /// Takes back the messages saved over a restart and starts the resend scanner.
        /// </summary>
        public static void Awake(this MessageTrackerComponent self)
        {
            self.Init().Coroutine();
            self.Load();
        }

        /// <summary>
        /// Restarts the resend scanner on the loaded code.
        /// </summary>
        public static void Load(this MessageTrackerComponent self)
        {
            self.Scanner?.Dispose();
            self.Scanner = Scanner.Create(ScanInterval, self.Scan);
        }
    }
}
