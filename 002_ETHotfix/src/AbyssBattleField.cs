/*
 * Sets up an abyss battle from four values read in FillData: a level, a number, a list of
 * attribute-upgrade ids and a spell id. When the battle is entered, it writes those values to the
 * fill log and sets a 180 battle time. It then turns the upgrade ids into global attribute bonuses
 * for the player camp's teams and adds the spell to the player team's castle. If FillData has not
 * run, the values stay 0 and null, and both apply steps return without doing anything.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class AbyssBattleField : PlayerBattleField
    {
        public override BattleType BattleType
        {
            get { return ETHotfix.BattleType.Abyss; }
        }

        public override TeamType TeamType
        {
            get { return TeamType.AbyssEnemy; }
        }
        
        public override bool BeforeBattleResult
        {
            get { return true; }
        }

        public int Level { get; set; }
        public int No { get; set; }
        public List<int> AttrUpList { get; set; }
        public int Spell { get; set; }


        protected override void OnAwake()
        {
            base.OnAwake();
        }
        

        protected override void OnEnterBattle()
        {
            // Logs the values read in FillData before the base entry logic runs.
            this.FillLogDb.SetInt("lv", this.Level);
            this.FillLogDb.SetInt("no", this.No);
            this.FillLogDb.Set("attrs", this.AttrUpList);
            this.FillLogDb.SetInt("spell", this.Spell);

            base.OnEnterBattle();
            // Assigned after the base call, so any value the base step assigns is replaced.
            BattleTime = 180;
            RefreshAttrs();
            RefreshSpell();
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            // Missing keys fall back to 0, which the apply steps treat as nothing to apply.
            Level = data.QueryInt("lv", 0);
            No = data.QueryInt("no", 0);
            AttrUpList = data.QueryIntList("attrs", false);
            Spell = data.QueryInt("spell", 0);
        }

        /// <summary>
        /// Counts repeats first, so an id listed twice is applied once with double strength, e.g.
        /// [5, 5, 203] gives {5: 2, 203: 1}.
        /// </summary>
        private void RefreshAttrs()
        {
            if (AttrUpList == null || AttrUpList.Count <= 0)
            {
                return;
            }

            Dictionary<int, int> attrToNum = new Dictionary<int, int>();
            for (int i = 0; i < AttrUpList.Count; i++)
            {
                int id = AttrUpList[i];
                if (!attrToNum.ContainsKey(id))
                {
                    attrToNum[id] = 0;
                }

                attrToNum[id]++;
            }

            var playerTeams = GetCampTeams(BattleCamp.Player);
            if (playerTeams != null)
            {
                for (int j = 0; j < playerTeams.Count; j++)
                {
                    var team = playerTeams[j];
                    if (team == null)
                    {
                        continue;
                    }

                    for (int i = 0; i < AttrUpList.Count; i++)
                    {
                        int id = AttrUpList[i];
                        if (attrToNum.ContainsKey(id))
                        {
                            int num = attrToNum[id];
                            // Removing the entry makes a repeated id in the outer list skip after
                            // its first, counted application.
                            attrToNum.Remove(id);
                            if (id > 0)
                            {
                                // Hundreds digit picks a job and the rest an attribute: 203 gives
                                // type 2 and id 3, reads config 103 and prefixes the job name; 5
                                // reads config 5 with the "Hero" prefix.
                                int type = id / 100;
                                id %= 100;
                                var abyssAttrConfig = AbyssAttrConfigCategory.Instance.Get(id + (type > 0 ? 100 : 0));
                                if (abyssAttrConfig != null)
                                {
                                    string str = abyssAttrConfig.Key;
                                    if (type > 0)
                                    {
                                        str = ((UnitJob) type).ToString() + str;
                                    }
                                    else
                                    {
                                        str = "Hero" + str;
                                    }

                                    // Scales the configured value by the repeat count, so two
                                    // copies give twice the bonus.
                                    Fix64 value = abyssAttrConfig.Value * num;
                                    SingleComponent<GlobalAttrHelper>.Instance.Invoke(team.BattleData, str, value, 37L);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void RefreshSpell()
        {
            // Zero or negative means no spell was granted.
            if (Spell <= 0)
            {
                return;
            }

            PlayerTeam.Castle.AddSkill(Spell, true);
        }
    }
}
