using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A player's operation in a battle, run on the frame it is stamped with (BattleInfo). The
    /// replay log keeps it as "ClassName:Frame", then ":" and each of its values (GetArgs); the class
    /// is looked up in this namespace again when the log is read, made with no arguments and given
    /// its values back (SetArgs), and an unknown or malformed entry is logged and skipped.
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

        /// <summary>
        /// The values the operation is made with, in the order SetArgs reads them back.
        /// </summary>
        protected virtual string[] GetArgs() => Array.Empty<string>();

        /// <summary>
        /// Takes back the values GetArgs gave; false when they don't read.
        /// </summary>
        protected virtual bool SetArgs(string[] args) => args.Length == 0;

        public string Serialize()
        {
            string[] args = GetArgs();
            return args.Length == 0 ? $"{GetType().Name}:{Frame}" : $"{GetType().Name}:{Frame}:{string.Join(":", args)}";
        }

        public static ABattleInput Deserialize(string str)
        {
            string[] parts = str.Split(':');
            Type type = parts.Length >= 2 ? Type.GetType($"ETHotfix.{parts[0]}") : null;
            if (type == null || !typeof(ABattleInput).IsAssignableFrom(type) || type.IsAbstract || !int.TryParse(parts[1], out int frame))
            {
                Log.Error($"无法解析的战斗指令: {str}");
                return null;
            }
            ABattleInput input = (ABattleInput)Activator.CreateInstance(type);
            if (!input.SetArgs(parts[2..]))
            {
                Log.Error($"无法解析的战斗指令: {str}");
                return null;
            }
            input.SetFrame(frame);
            return input;
        }
    }
}
