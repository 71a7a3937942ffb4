using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A thing on the battle field (a fighting unit or an arrow): its data, where it stands and
    /// which way it faces (Forward is +1 facing right, -1 facing left, FlipX being the left), its
    /// centre and head points, its state, and the part its behaviour components hang on (Logic, a
    /// ServerLogicUnit on a logic battle field). OnDying and OnDead are called by the unit when it
    /// dies.
    /// </summary>
    public class BaseUnit : BattleComponent
    {
        private string m_IdKey;

        protected Fix3 m_CenterOffset;
        protected Fix3 m_HeadOffset;

        public UnitData UnitData { get; protected set; }

        public BattleData BattleData { get; protected set; }

        public CharacterAttr UnitAttr { get; protected set; }

        public BattleType BattleType { get; protected set; }

        public int UnitId { get; protected set; }

        public LogicUnit Logic { get; protected set; }

        public UnitState UnitState { get; protected set; }

        public Fix3 Position { get; set; }

        public Fix3 LocalScale { get; set; }

        public bool FlipX { get; set; }

        public Action OnDying;

        public Action OnDead;

        public BattleUnitData BattleUnitData => UnitData as BattleUnitData;

        public UnitConfig RefData => UnitData?.RefData;

        public int Forward => FlipX ? -1 : 1;

        public Fix3 CenterOffset => m_CenterOffset;

        public Fix3 HeadOffset => m_HeadOffset;

        public Fix3 CenterPos => Position + m_CenterOffset;

        public Fix3 HeadPos => Position + m_HeadOffset;

        /// <summary>
        /// The battle's draws, so a replay draws the same.
        /// </summary>
        public RandomX Random => BattleField.BattleInfo.FightRandom;

        /// <summary>
        /// The unit's id as text, for keys made from it.
        /// </summary>
        public string Id2Key => m_IdKey ??= Id.ToString();

        /// <summary>
        /// Puts the unit's logic part in place; a logic battle field gives it a ServerLogicUnit.
        /// </summary>
        public virtual void LoadGameObject(SpawnType spawnType)
        {
            if (Logic == null && BattleField.IsLogic)
            {
                Logic = AddComponent<ServerLogicUnit>();
            }
        }

        /// <summary>
        /// Moves the unit to pos.
        /// </summary>
        public void RefreshBefore(Fix3 pos)
        {
            Position = pos;
            OnRefreshBefore();
        }

        /// <summary>
        /// Moves the unit to pos; the step is done at once, so done runs right after it.
        /// </summary>
        public void RefreshBefore(Fix3 pos, Action done)
        {
            RefreshBefore(pos);
            done?.Invoke();
        }

        /// <summary>
        /// Takes up a Position set directly.
        /// </summary>
        public void RefreshPos()
        {
            OnRefreshBefore();
        }

        protected virtual void OnRefreshBefore()
        {
        }

        /// <summary>
        /// What the unit does before it is disposed.
        /// </summary>
        public virtual void PreDispose()
        {
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            m_IdKey = null;
            UnitData = null;
            BattleData = null;
            UnitAttr = null;
            Logic = null;
            OnDying = null;
            OnDead = null;
            Position = Fix3.zero;
            LocalScale = Fix3.zero;
            FlipX = false;
            m_CenterOffset = m_HeadOffset = Fix3.zero;
        }
    }
}
