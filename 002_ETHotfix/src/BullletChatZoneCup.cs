/*
 * Zone-wide bullet chat room for the cup. It rejects a chat once the cup round no longer matches
 * the chat's screen, and uses the cup timer's start time as the zone post version.
 */
using ETModel;

namespace ETHotfix
{
    public class BullletChatZoneCup : ABulletChat
    {
        public override int Room => BulletChatRoom.ZoneCup;

        protected override bool IsZone => true;

        protected override string CheckExpired(Role role, BulletChat chat)
        {
            int round = SingleComponent<CupMatchComponent>.Instance.GetRound();
            // For example, a chat for screen 3 sent during round 4 fails with the round-over key.
            if (round != chat.Screen)
            {
                return "ZoneCup_Round_Over";
            }
            return null;
        }

        protected override long GetTimeVersion()
        {
            return SingleComponent<CupMatchComponent>.Instance.Timer.StartTime;
        }
    }
}
