/*
 * Singleton component with no members of its own.
 */
namespace ETModel
{
	public class CrossServerComponent : SingleComponent<CrossServerComponent>
    {

    }
}
