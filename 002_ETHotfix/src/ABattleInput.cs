using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A player's operation in a battle, run on the frame it is stamped with (BattleInfo). The
    /// replay log keeps it as "ClassName:Frame"; the class is looked up in this namespace again
    /// when the log is read, and an unknown or malformed entry is logged and skipped.
    /// </summary>
    public abstract class ABattleInput
    {
        public BaseBattleField BattleField;

        public int Frame { get; private set; }

        public void SetFrame(int frame)
        {
            Frame = frame;
        }

        /// <summary>
        /// Runs the operation; false when it could not be done (it is then left out of the log).
        /// </summary>
        public abstract bool Execute();

        public string Serialize()
        {
            return $"{GetType().Name}:{Frame}";
        }

        public static ABattleInput Deserialize(string str)
        {
            string[] parts = str.Split(':');
            Type type = parts.Length == 2 ? Type.GetType($"ETHotfix.{parts[0]}") : null;
            if (type == null || !typeof(ABattleInput).IsAssignableFrom(type) || type.IsAbstract || !int.TryParse(parts[1], out int frame))
            {
                Log.Error($"无法解析的战斗指令: {str}");
                return null;
            }
            ABattleInput input = (ABattleInput)Activator.CreateInstance(type);
            input.SetFrame(frame);
            return input;
        }
    }
}
