/*
 * An empty component type; its code adds nothing beyond what Component provides.
 */
namespace ETModel
{
    public class RobotComponent: Component
    {
        
    }
}
