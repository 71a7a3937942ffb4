using System.Linq;
using System.Reflection;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// What a conditional damage bonus (ComposeBattleAttr, FeatureData) offers in its editor
    /// drop-downs: its main types and its conditions.
    /// </summary>
    public static class ComposeBattleAttrHelper
    {
        /// <summary> the named main types (BuffMainType) </summary>
        public static PopupValues<int> GetTypes => BehaviourHelper.Of<BuffMainType>();

        /// <summary> the conditions (BuffConditionType's constants) </summary>
        public static PopupValues<int> GetConditionTypes
        {
            get
            {
                FieldInfo[] fields = typeof(BuffConditionType).GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Where(f => f.IsLiteral && f.FieldType == typeof(int)).ToArray();
                return new PopupValues<int>(fields.Select(f => (int)f.GetRawConstantValue()).ToArray(), fields.Select(f => f.Name).ToArray());
            }
        }
    }
}
