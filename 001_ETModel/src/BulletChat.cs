/*
 * Integer codes for bullet chat: BulletChatType gives the kind of a message and BulletChatRoom
 * gives the room, and each class is numbered on its own.
 */
using ETModel;

namespace ETModel
{
    public class BulletChatType
    {
        public const int Message = 0;
        public const int Emoticon = 1;
        public const int ZoneCupVote = 2;
        public const int ZoneLegionCupVote = 3;
        public const int ZoneDestinyArenaCupVote = 4;
    }

    public class BulletChatRoom
    {
        public const int ZoneCup = 1;
        public const int ZoneLegionCup = 2;
        public const int ZoneDestinyArenaCup = 3;
    }
}
