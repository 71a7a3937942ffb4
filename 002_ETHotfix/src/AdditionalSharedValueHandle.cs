/*
 * Bridges NPBehave blackboard values for the fixed-point types Fix64 and Fix3. One method copies a
 * shared value into a blackboard key. The other wraps a typed value in a new shared value. Both
 * dispatch on the type name as a string, so any other type only logs an error, and the second
 * method then returns null.
 */
using System;
using NPBehave;

namespace ETHotfix
{
    public class AdditionalSharedValueHandle : ISharedValueHandle
    {
        public void SetTargetBlackboardUseBlackboardValue(ASharedValue blackboardValue, Blackboard blackboard, string key)
        {
            // When the value's actual class does not match its ValueType name, the as-cast yields
            // null and the value is skipped without logging.
            switch (blackboardValue.ValueType.ToString())
            {
                case "Fix64":
                    SharedFix64 sharedFix64 = blackboardValue as SharedFix64;
                    if (sharedFix64 != null)
                    {
                        blackboard.Set(key, sharedFix64.GetValue());
                    }
                    break;
                case "Fix3":
                    SharedFix3 sharedFix3 = blackboardValue as SharedFix3;
                    if (sharedFix3 != null)
                    {
                        blackboard.Set(key, sharedFix3.GetValue());
                    }
                    break;
                default:
                    Log.Error("SetTargetBlackboardUseBlackboardValue: " + blackboardValue.ValueType.ToString() + " not support!");
                    break;
            }
        }

        public ASharedValue AutoCreateBlackboardValueFromTValue<T>(T value)
        {
            // Uses the same string dispatch on typeof(T). The new shared value is filled by
            // SharedValueHelper.SetValue, and whatever that returns is passed back.
            string type = typeof(T).ToString();
            switch (type)
            {
                case "Fix64":
                    var fix64 = new SharedFix64();
                    return   SharedValueHelper.SetValue(fix64, value);
                case "Fix3":
                    var fix3 = new SharedFix3();
                    return    SharedValueHelper.SetValue(fix3, value);
                default:
                    Log.Error("AutoCreateBlackboardValueFromTValue: " + type + " not support!");
                    return null;
            }
        }
    }
}
