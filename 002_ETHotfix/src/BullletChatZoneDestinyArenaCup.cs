/*
 * Zone-wide bullet chat room for the destiny arena cup. A chat is rejected with "Data_Expired"
 * when its screen differs from the current round, and the default game-now time version is kept.
 */
using ETModel;

namespace ETHotfix
{
    public class BullletChatZoneDestinyArenaCup : ABulletChat
    {
        public override int Room => BulletChatRoom.ZoneDestinyArenaCup;

        protected override bool IsZone => true;

        protected override string CheckExpired(Role role, BulletChat chat)
        {
            var round = SingleComponent<DestinyArenaCupMatchComponent>.Instance.GetRound();
            if (round != chat.Screen)
            {
                return "Data_Expired";
            }
            return null;
        }
    }
}
