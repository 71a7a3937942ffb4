/*
 * Passes the role's castle train camp info through to the player.
 */
namespace ETModel
{
    public partial class Player
    {
        public CastleTrainCampInfo CastleTrainCampInfo => this.Role.CastleTrainCampInfo;
    }
}
