using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class BulletChatComponentAwakeSystem : AwakeSystem<BulletChatComponent>
    {
        public override void Awake(BulletChatComponent self)
        {
            self.Load();
        }
    }

    [ObjectSystem]
    public class BulletChatComponentLoadSystem : LoadSystem<BulletChatComponent>
    {
        public override void Load(BulletChatComponent self)
        {
            self.Load();
        }
    }

    public static class BulletChatComponentSystem
    {
        /// <summary>
        /// Makes each room's handler (every IBulletChatHandler, by its Room), as ChatComponent makes
        /// its channels'.
        /// </summary>
        public static void Load(this BulletChatComponent self)
        {
            self.Handlers.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof (IBulletChatHandler)))
            {
                IBulletChatHandler handler = (IBulletChatHandler) Activator.CreateInstance(type);
                self.Handlers[handler.Room] = handler;
            }
        }

        public static IBulletChatHandler GetHandler(this BulletChatComponent self, int room)
        {
            return CollectionHelper.GetValue(self.Handlers, room) as IBulletChatHandler;
        }

        /// <summary>
        /// Empties the room (a cup's season starts or ends): the roles in it leave it.
        /// </summary>
        public static void Cleanup(this BulletChatComponent self, int room)
        {
            self.Rooms.Remove(room);
        }

        /// <summary>
        /// Pushes the bullet chat to the roles in its room on this server; local: it came from this
        /// server's dist (guessed: the roles in the room see it either way).
        /// </summary>
        public static void SendToBox(this BulletChatComponent self, BulletChat chat, bool local)
        {
            if (!self.Rooms.TryGetValue(chat.Room, out HashSet<long> actors))
            {
                return;
            }

            DData data = new DData { ["c"] = chat };
            foreach (long actorId in actors)
            {
                SingleComponent<PlayerComponent>.Instance.Send(actorId, ActorId.CMD_BULLETCHAT_PUSH, data);
            }
        }

        public static async ETTask<DData> CMD_BULLET_CHAT_ENTER_ROOM(this BulletChatComponent self, Role role, DData args)
        {
            int room = args.QueryInt("room"); // the room's key guessed from BulletChat.Room
            if (self.GetHandler(room) is null)
            {
                return ResponseUtil.CommonError();
            }

            if (!self.Rooms.TryGetValue(room, out HashSet<long> actors))
            {
                actors = new HashSet<long>();
                self.Rooms.Add(room, actors);
            }
            actors.Add(role.ActorId);
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_BULLET_CHAT_LEAVE_ROOM(this BulletChatComponent self, Role role, DData args)
        {
            int room = args.QueryInt("room");
            if (self.Rooms.TryGetValue(room, out HashSet<long> actors))
            {
                actors.Remove(role.ActorId);
            }
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// A role's bullet chat ("c") to its room: the room's handler checks it, then sends it.
        /// </summary>
        public static async ETTask<DData> CMD_BULLET_CHAT_SEND(this BulletChatComponent self, Role role, DData args)
        {
            BulletChat chat = args.Query<BulletChat>("c");
            IBulletChatHandler handler = chat is null ? null : self.GetHandler(chat.Room);
            if (handler is null)
            {
                return ResponseUtil.CommonError();
            }

            string err = handler.Check(role, chat);
            if (err is not null)
            {
                return ResponseUtil.CommonError(err);
            }

            handler.Send(role, chat);
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// A bullet chat from a dist (ZoneMessage.Zone_BulletChat, or a cross server's): its room's
        /// handler takes it.
        /// </summary>
        public static async ETTask MSG_G2G_CROSS_BULLET_CHAT(this BulletChatComponent self, DData args)
        {
            BulletChat chat = args.Query<BulletChat>("c");
            if (chat is not null)
            {
                self.GetHandler(chat.Room)?.Receive(args.QueryInt("dist"), chat);
            }
            await ETTask.CompletedTask;
        }

        /// <summary>
        /// A cross server's message (msg, data) for the roles in a room (CrossServerComponentSystem.BroadcastBullet).
        /// </summary>
        public static async ETTask MSG_G2G_CROSS_BULLET_BROADCAST(this BulletChatComponent self, DData args)
        {
            if (self.Rooms.TryGetValue(args.QueryInt("room"), out HashSet<long> actors))
            {
                ushort msgId = args.QueryUShort("msg");
                DData data = args.QueryData("data");
                foreach (long actorId in actors)
                {
                    SingleComponent<PlayerComponent>.Instance.Send(actorId, msgId, data);
                }
            }
            await ETTask.CompletedTask;
        }
    }

    [MessageHandler]
    public class MSG_G2G_CROSS_BULLET_CHAT : AInnerMessage
    {
        public override ushort MsgID { get; } = IMSGID.MSG_G2G_CROSS_BULLET_CHAT;

        protected override ETTask Process(DData args)
        {
            return BulletChatComponentSystem.MSG_G2G_CROSS_BULLET_CHAT(SingleComponent<BulletChatComponent>.Instance, args);
        }
    }

    [MessageHandler]
    public class MSG_G2G_CROSS_BULLET_BROADCAST : AInnerMessage
    {
        public override ushort MsgID { get; } = IMSGID.MSG_G2G_CROSS_BULLET_BROADCAST;

        protected override ETTask Process(DData args)
        {
            return BulletChatComponentSystem.MSG_G2G_CROSS_BULLET_BROADCAST(SingleComponent<BulletChatComponent>.Instance, args);
        }
    }
}
