/*
 * Holds the unit's runtime behaviour trees keyed by int and disposes each of them with the
 * component. It starts at once if the battle is already running; otherwise it waits for
 * StartBattle.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class UnitBehaviourComponent : BattleComponent
    {
        private SubUnit m_Unit;
        private Dictionary<int, ETRuntimeTree> m_AllRuntimeTree;

        protected override void OnAwake()
        {
            m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
            m_AllRuntimeTree = new Dictionary<int, ETRuntimeTree>();
            if (BattleField.BattleType != BattleType.None && BattleField.InBattle)
            {
                OnStartBattle();
            }
            else
            {
                this.Subscribe("StartBattle", OnStartBattle);
            }
        }

        protected override void OnDisposed()
        {
            // Every tree is disposed before the map is dropped.
            foreach (var item in m_AllRuntimeTree.Values)
            {
                item.Dispose();
            }

            m_AllRuntimeTree = null;
            base.OnDisposed();
        }

        private void OnStartBattle()
        {

        }
    }
}
