using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The buffs a unit's or team's battle data hands to units, by kind (AttrBuffType) and sub kind
    /// (unit type, job, ...): a unit takes them when its buffs are set up (UnitBuffComponent).
    /// </summary>
    public class BattleBuffData : Pool<BattleBuffData>
    {
        private Dictionary<long, List<BuffData>> m_Buffs;
        /// <summary> the buffs made here, which go with this data </summary>
        private List<BuffData> m_Made;
        private bool m_IsPool;

        public static BattleBuffData Create(bool isPool)
        {
            BattleBuffData data = Take(isPool);
            data.m_IsPool = isPool;
            data.m_Buffs = new Dictionary<long, List<BuffData>>();
            data.m_Made = new List<BuffData>();
            return data;
        }

        private static long Key(AttrBuffType type, int sub) => ((long)type << 32) | (uint)sub;

        /// <summary>
        /// The buff of that id handed to units of the kind, made from its config the first time.
        /// </summary>
        public BuffData RefreshBuff(AttrBuffType type, int sub, int buffId, bool isPool = true)
        {
            long key = Key(type, sub);
            if (!m_Buffs.TryGetValue(key, out List<BuffData> list))
            {
                list = new List<BuffData>();
                m_Buffs.Add(key, list);
            }
            foreach (BuffData buff in list)
            {
                if (buff.BuffId == buffId)
                    return buff;
            }
            UnitBuffConfig config = UnitBuffConfigCategory.Instance.Get(buffId);
            if (config == null)
            {
                Log.Error($"buff {buffId} has no config");
                return null;
            }
            BuffData data = BuffData.Create(config, null, isPool && m_IsPool);
            m_Made.Add(data);
            list.Add(data);
            return data;
        }

        /// <summary> a buff handed to all the units of the side </summary>
        public BuffData RefreshAllBuff(int buffId, bool isPool = true)
        {
            return RefreshBuff(AttrBuffType.AllBuff, 0, buffId, isPool);
        }

        /// <summary>
        /// Keeps a buff the unit got, so it is handed to the unit again (as a buff of all units).
        /// </summary>
        public void ForeverBuff(BuffData buffData)
        {
            long key = Key(AttrBuffType.AllBuff, 0);
            if (!m_Buffs.TryGetValue(key, out List<BuffData> list))
            {
                list = new List<BuffData>();
                m_Buffs.Add(key, list);
            }
            if (!list.Contains(buffData))
                list.Add(buffData);
        }

        /// <summary>
        /// A copy of the buffs of the kind (the caller disposes it), or null when there are none.
        /// </summary>
        public ArrayX<BuffData> GetBuffs(AttrBuffType type, int sub)
        {
            if (!m_Buffs.TryGetValue(Key(type, sub), out List<BuffData> list) || list.Count == 0)
                return null;
            ArrayX<BuffData> buffs = ArrayX<BuffData>.Create(list.Count);
            foreach (BuffData buff in list)
                buffs.Add(buff);
            return buffs;
        }

        public override void Dispose()
        {
            if (m_Made != null)
            {
                foreach (BuffData buff in m_Made)
                    buff.Dispose();
            }
            m_Made = null;
            m_Buffs = null;
            base.Dispose();
        }
    }
}
