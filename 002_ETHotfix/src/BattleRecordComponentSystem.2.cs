using System;
using ETModel;

namespace ETHotfix
{
    public static partial class BattleRecordSystem
    {
        /// <summary>
        /// Builds one handler per class implementing IBattleRecordHandler, by its battle type; on
        /// a reload the handlers are built again from the new code. Two handlers of one type make
        /// Add throw.
        /// </summary>
        public static void Load(this BattleRecordComponent self)
        {
            self.Handlers.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(IBattleRecordHandler)))
            {
                IBattleRecordHandler handler = (IBattleRecordHandler)Activator.CreateInstance(type);
                self.Handlers.Add(handler.Type, handler);
            }
        }
    }
}
