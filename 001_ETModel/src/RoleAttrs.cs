/*
 * RoleCultivateData ties a Role to an AttrGroups whose change action the caller supplies through
 * InitGroups. RoleTeam keeps a team's total power along with per-part and per-hero power maps.
 * RoleTeam.Init must run first: it creates the collections and subscribes the team to TotalPower,
 * so each change to the total copies TotalPower.Power into Team.Domain.DirtyPower.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 角色培养相关数据
    /// </summary>
    public class RoleCultivateData
    {
        public Role Domain;
        public AttrGroups Groups;

        public RoleCultivateData(Role domain)
        {
            Domain = domain;
        }

        public void InitGroups(Action<string, PropertyValue> action, bool isPool = false)
        {
            Groups = AttrGroups.Create(action, isPool);
        }
    }

    /// <summary>
    /// 角色团队战力
    /// </summary>
    public class RoleTeam : IValueChangeListener
    {
        public TeamEns Team;

        //part对应战力值
        public Dictionary<int, PropertyValue> PartPowers;

        public Dictionary<long, PowerData> HeroPowers;

        public PowerModifiableValue TotalPower;

        public List<long> DirtyUnits;

        public void Init()
        {
            TotalPower = PowerModifiableValue.Create(false);
            DirtyUnits = new List<long>();

            PartPowers = new Dictionary<int, PropertyValue>();
            HeroPowers = new Dictionary<long, PowerData>();

            ((IValueChangeSource)TotalPower).AddValueChangeListener(this);
        }

        private void ChainPower(object sender)
        {
            // Team and its Domain must be set before TotalPower first changes, as both are read
            // without null checks.
            Team.Domain.DirtyPower = TotalPower.Power;
        }

        void IValueChangeListener.OnValueChanged(object sender)
        {
            ChainPower(sender);
        }
    }
}
