/*
 * Spawns the skill's summoned units, up to SummonNum and within SummonUpper. Each one is placed in
 * a row or position worked out from configuration, tracked in the skill's summon arrays, and the
 * release's "SkillTargets" is replaced with the new units. SplitImpact depends on the "UpdateHp"
 * accumulation done here.
 */
using NPBehave;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    public class SummonImpact : AImpactEffect
    {
        public override bool ResetTargets => true;

        protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID,
            LongArray targets)
        {
            if (battleField.UnAvailableSkill(releaseID))
            {
                return false;
            }

            DData releaseData = battleField.SkillRelease.Get(releaseID);

            SkillData skillData = releaseData.Query<SkillData>("SkillData");

            Fix3 position = releaseData.Query<Fix3>("Position");

            bool inSelf = releaseData.QueryBoolean("InSelf");

            // With nothing to summon, the release is finished through AfterRelease and nothing is
            // spawned.
            if (skillData.SummonNum == 0)
            {
                skillData.AfterRelease(releaseID);
                return true;
            }

            // A hit-back distance shifts the spawn point along the skill's facing and turns off
            // in-self placement.
            if (skillData.Config.HitBackDist != Fix64.zero)
            {
                position += skillData.Forward * skillData.Config.HitBackDist * Fix3.right;
                inSelf = false;
            }

            // Both arrays are created lazily with SummonNum capacity and kept on the SkillData
            // between releases.
            if (skillData.SummonUnit == null)
                skillData.SummonUnit = LongArray.Create(skillData.SummonNum);

            if (skillData.InSummonUnit == null)
                skillData.InSummonUnit = LongArray.Create(skillData.SummonNum);

            // RefreshSummon runs before SummonUnit.Length is used for the cap.
            skillData.RefreshSummon();

            int realSummon = skillData.SummonNum;

            // Example: SummonUpper 5 with 3 tracked units and SummonNum 4 gives realSummon 2. At
            // or above the cap the loop does not run.
            if (skillData.Config.SummonUpper > 0)
            {
                realSummon = Mathf.Min(realSummon, skillData.Config.SummonUpper - skillData.SummonUnit.Length);
            }

            // Checked once, before the loop. The trigger then fires for every unit spawned.
            bool existSkill = skillData.SkillComponent.ExistTriggerSkill(RefTriggerType.SummonSkill, releaseID);

            LongArray summonArray = LongArray.Create(realSummon);

            for (int i = 0; i < realSummon; ++i)
            {
                if (battleField.UnAvailableSkill(releaseID))
                {
                    break;
                }

                int id = skillData.SummonId;
                UnitConfig unitConfig = UnitConfigCategory.Instance.Get(id);

                if (unitConfig != null)
                {
                    // A row of -1 means none has been chosen. Configured SummonRows take
                    // precedence by index.
                    int row = -1;
                    if (skillData.Config.SummonRows.Length > i)
                    {
                        row = skillData.Config.SummonRows[i];
                    }
                    else if (inSelf || skillData.IsRelative)
                    {
                        // A single summon gets a random row. Several are spaced evenly: maxRow 10
                        // with 3 summons gives space 3 and rows 2, 5 and 8.
                        int maxRow = SingleComponent<MapComponent>.Instance.GetMaxRow(unitConfig.UnitSite);
                        if (skillData.SummonNum == 1)
                        {
                            row = skillData.Unit.Random.Next(maxRow);
                        }
                        else
                        {
                            int space = (maxRow / realSummon);
                            row = (i + 1) * space - 1;
                        }
                    }

                    SubUnit sub = null;

                    // Relative skills spawn at the position plus MagicPos only when inSelf is set
                    // and the parent skill is not itself a Summon skill. Otherwise sub stays null
                    // and the row-based fallback below is used.
                    if (skillData.IsRelative)
                    {
                        if (inSelf)
                        {
                            SkillData parent = skillData.GetParent<SkillData>();
                            if (parent != null && parent.Config.SkillType != SkillType.Summon)
                            {
                                sub = SingleComponent<SkillHelper>.Instance.LoadSummonEx(skillData, id,
                                    position + skillData.MagicPos, releaseID);
                            }
                        }
                    }
                    else if (!inSelf)
                    {
                        // With no row yet and several summons, they are spread over 8 rows when
                        // UnitSite is 2 and over 10 rows otherwise. Example: 10 rows and 2 summons
                        // gives rows 4 and 9.
                        if (row < 0 && skillData.SummonNum > 1)
                        {
                            int count = unitConfig.UnitSite == 2 ? 8 : 10;
                            int space = (count / realSummon);
                            row = (i + 1) * space - 1;
                        }

                        // A chosen row sets only the y coordinate of the shared position. The x
                        // coordinate stays at the release point.
                        if (row >= 0)
                        {
                            position.y =
                                SingleComponent<MapComponent>.Instance.GetLoadY(row, unitConfig.UnitSite != 2,
                                    skillData.BattleField);
                        }

                        sub = SingleComponent<SkillHelper>.Instance.LoadSummonEx(skillData, id, position,
                            releaseID);
                    }

                    // Falls back to LoadSummon by row (which may be -1) when no positional spawn
                    // happened.
                    if (sub == null)
                        sub = SingleComponent<SkillHelper>.Instance.LoadSummon(skillData, id, row, releaseID);
                    skillData.SummonUnit.Add(sub.Id);
                    summonArray.Add(sub.Id);

                    if (existSkill)
                    {
                        skillData.SkillComponent.OnTriggerSkill(RefTriggerType.SummonSkill, releaseID, sub);
                    }

                    // "UpdateHp" is only accumulated when a caller such as SplitImpact has already
                    // created the key.
                    if (releaseData.ContainsKey("UpdateHp"))
                    {
                        releaseData.AddLong("UpdateHp", sub.MaxHp);
                    }

                    // Waits one frame between spawns. The availability check after it stops the
                    // loop if the release ended.
                    await skillData.BattleField.FrameTimer.WaitAsync(1);

                    if (battleField.UnAvailableSkill(releaseID))
                    {
                        break;
                    }
                }
            }

            // The previous target array is disposed and replaced, so later impacts in the release
            // see only the new summons.
            LongArray oldArray = releaseData.Query<LongArray>("SkillTargets");
            oldArray?.Dispose();
            releaseData.Set("SkillTargets", summonArray);

            return true;
        }

        /// <summary>
        /// Per-target execution does nothing. All the work happens in ExecuteArray.
        /// </summary>
        protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }
    }
}
