/*
 * Passes the role's zodiac and legion data through to the player.
 */
namespace ETModel
{
    public partial class Player
    {
        public ZodiacInfo Zodiac => this.Role.Zodiac;

        public LegionInfo Legion => this.Role.Legion;
    }
}
