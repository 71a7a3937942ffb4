using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The part of a unit its behaviour components hang on (LogicUnit on the server): added under
    /// the unit, it knows that unit as Unit.
    /// </summary>
    public class BasicUnit : BattleComponent
    {
        protected BaseUnit m_Unit;

        public BaseUnit Unit => m_Unit;

        protected override void OnAwake()
        {
            m_Unit = GetParent<BaseUnit>();
        }
    }
}
