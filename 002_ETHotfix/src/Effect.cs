/*
 * Declares an empty Effect type and a factory whose Create ignores all arguments and returns null.
 */
namespace ETHotfix
{
    public class Effect{}
    public static class EffectFactory
    {
        public static Effect Create(string name, Fix3 worldPos, BaseBattleField battleField, Fix64 scale = default, bool isLoop = false, bool isHandle = false, Transform parent = null)
        {
            return null;
        }
    }
}
