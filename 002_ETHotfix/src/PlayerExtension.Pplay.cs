using ETModel;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        /// <summary>
        /// A battle the commands start without naming a team (diamond adventure, legion boss, lode):
        /// the player's main team (guessed; no caller shows another).
        /// </summary>
        public static void AddBattle(this Player self, BattleType battleType, long seed)
        {
            self.AddBattle(battleType, seed, TeamType.Main);
        }
    }
}
