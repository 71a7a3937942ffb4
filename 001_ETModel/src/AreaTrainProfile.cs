/*
 * Persists under AreaTrain.SaveKey.Profile and adds no fields of its own.
 */
namespace ETModel
{
    public class AreaTrainProfile : AGameplayObject
    {
        public override string DataKey => AreaTrain.SaveKey.Profile;

        public AreaTrainProfile(DDomain domain, DData db) : base(domain, db)
        {
        }
    }
}
