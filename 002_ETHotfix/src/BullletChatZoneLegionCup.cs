/*
 * Zone-wide bullet chat room for the legion cup. It rejects chats whose screen no longer matches
 * the current legion cup round and keeps the default game-now time version.
 */
using ETModel;

namespace ETHotfix
{
    public class BullletChatZoneLegionCup : ABulletChat
    {
        public override int Room => BulletChatRoom.ZoneLegionCup;

        protected override bool IsZone => true;

        protected override string CheckExpired(Role role, BulletChat chat)
        {
            int round = SingleComponent<LegionCupMatchComponent>.Instance.GetRound();
            if (round != chat.Screen)
            {
                return "ZoneLegionCup_Round_Over";
            }
            return null;
        }
    }
}
