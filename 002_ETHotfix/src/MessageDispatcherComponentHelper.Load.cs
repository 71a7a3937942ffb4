/*
 * Builds and uses the dispatcher's table from opcode to handlers. Load fills it from the types
 * marked with MessageHandlerAttribute. Handle looks up the opcode of an arriving message in that
 * table and calls every handler listed under it. Load must run before Handle, because an opcode
 * missing from the table is only logged and the message dropped.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class MessageDispatcherComponentHelper
    {
        /// <summary>
        /// Registers a new instance of every handler whose app type shares a role with this
        /// server's, by the opcode of the message it takes.
        /// </summary>
        public static void Load(this MessageDispatcherComponent self)
        {
            // The table is emptied first, so running Load again, as after a code reload, rebuilds
            // it instead of adding a second copy of each handler.
            self.Handlers.Clear();
            AppType appType = App.AppType;
            foreach (Type type in Game.EventSystem.GetTypes(typeof (MessageHandlerAttribute)))
            {
                MessageHandlerAttribute attribute = (MessageHandlerAttribute) type.GetCustomAttributes(typeof (MessageHandlerAttribute), false)[0];
                if (type.IsAbstract || !typeof (IMHandler).IsAssignableFrom(type) || !attribute.Type.Is(appType))
                {
                    continue;
                }

                IMHandler handler = (IMHandler) Activator.CreateInstance(type);
                ushort opcode = OpcodeTypes.GetOpcode(handler.GetMessageType());
                // A 0 opcode is taken to mean the message type has none, so that handler is logged
                // and left out.
                if (opcode == 0)
                {
                    Log.Error($"{type.Name}: {handler.GetMessageType().Name} has no opcode");
                    continue;
                }

                // Several handlers may share one opcode, and Handle calls them in the order they
                // were added here.
                if (!self.Handlers.TryGetValue(opcode, out List<IMHandler> list))
                {
                    list = new List<IMHandler>();
                    self.Handlers.Add(opcode, list);
                }

                list.Add(handler);
            }
        }

        public static void Handle(this MessageDispatcherComponent self, Session session, MessageInfo messageInfo)
        {
            if (!self.Handlers.TryGetValue(messageInfo.Opcode, out List<IMHandler> handlers))
            {
                Log.Error($"no handler of {messageInfo.Message.GetType().Name} ({messageInfo.Opcode}) on {App.AppType}");
                return;
            }

            foreach (IMHandler handler in handlers)
            {
                // Each handler runs in its own try, so an exception in one is logged and the rest
                // still run.
                try
                {
                    handler.Handle(session, messageInfo.Message);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }
    }
}
