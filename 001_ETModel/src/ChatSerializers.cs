namespace ETModel
{
    /// <summary>
    /// The protobuf serializers Chat.cs names for Chat, LegionFigure, PlayerFigure and BulletChat.
    /// </summary>
    public class ChatSerializer : ProtoFieldSerializer<Chat>
    {
    }

    public class LegionFigureSerializer : ProtoFieldSerializer<LegionFigure>
    {
    }

    public class PlayerFigureSerializer : ProtoFieldSerializer<PlayerFigure>
    {
    }

    public class BulletChatSerializer : ProtoFieldSerializer<BulletChat>
    {
    }
}
