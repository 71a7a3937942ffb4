namespace ETModel
{
    /// <summary>
    /// A component for trying the battle server by hand. Nothing in the server adds it, and the
    /// code names nothing it does beyond being awoken.
    /// </summary>
    public class BattleServerTestComponent : Component
    {
        public void Awake()
        {
        }
    }
}
