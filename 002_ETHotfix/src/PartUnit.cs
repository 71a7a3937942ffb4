using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// An army (部队) and its parts: the army holds its children's ids (one child per UnitData.Num,
    /// made from UnitData.CreateChild), each child knows its army's id (ParentID).
    /// </summary>
    public class PartUnit : SubUnit
    {
        public long ParentID { get; private set; }

        public List<long> Children { get; private set; }

        public override void OnInited()
        {
            base.OnInited();
            if (ParentID > 0 || !UnitData.IsArmy)
            {
                return;
            }
            Children = new List<long>();
            for (int i = 0; i < UnitData.Num; i++)
            {
                UnitData childData = UnitData.CreateChild(i);
                if (childData == null)
                {
                    continue;
                }
                PartUnit child = BattleComponent.Create<PartUnit>(BattleField, BattleField);
                child.ParentID = Id;
                child.Awake(childData, Position);
                Children.Add(child.Id);
            }
        }

        /// <summary>
        /// The children stand where their army stands.
        /// </summary>
        public void RefreshChildren()
        {
            if (Children == null)
            {
                return;
            }
            foreach (long id in Children)
            {
                SubUnit child = BattleField.GetUnit(id);
                if (child != null)
                {
                    child.RefreshBefore(Position);
                }
            }
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            ParentID = 0;
            Children = null;
        }
    }
}
