/*
 * Evaluates drone progression from a role's drone records and the drone config tables: whether
 * slots are filled, when a breakthrough is due, summed Atk/Hp/Def/Res attributes, scores, and
 * whether upgrade or star-up red dots should show. Attribute and score calculation share one
 * banding scheme: every level band whose Min has been reached contributes per-level growth times
 * the levels counted from that Min, plus a one-off break bonus once the break level reaches the
 * band's Index. The red-dot checks call the singleton's slot, break and score methods, so each
 * check recomputes the total score across every configured drone.
 */
using System;
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 无人机助手类，处理无人机等级、突破、属性计算等相关逻辑
    /// </summary>
    [HideInHierarchy]
    public class DroneHelper : SingleComponent<DroneHelper>
    {
        /// <summary>
        /// 检查无人机槽位是否全部装备
        /// </summary>
        public bool CheckSlotAllSet(Role role, int id)
        {
            // Stays true only while the drone exists and every slot 1 to 4 reports set; a missing
            // drone makes slot 1 false and the loop stops at once.
            bool ret = true;
            var ens = role.DroneContainer.GetDrone(id);
            for (int i = 1; i <= 4; i++)
            {
                ret = ret && (ens?.CheckDroneSlot(i) ?? false);
                if (!ret)
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取需要装备的槽位数量
        /// </summary>
        public int GetNeedSetSlotNum(Role role, int id)
        {
            int num = 0;
            var ens = role.DroneContainer.GetDrone(id);
            for (int i = 1; i <= 4; i++)
            {
                // A missing drone counts all four slots as unset, giving 4.
                num += (ens?.CheckDroneSlot(i) ?? false) ? 0 : 1;
            }
            return num;
        }

        /// <summary>
        /// 检查是否需要突破
        /// </summary>
        public bool CheckNeedBreak(Role role, int id)
        {
            var ens = role.DroneContainer.GetDrone(id);
            int level = ens?.Level ?? 0;
            var configs = DroneLevelConfigCategory.Instance.GetConfigs(id);
            DroneLevelConfig cur = null, next = null;

            // An unowned drone is treated as level 0; when bands overlap, the last matching band
            // wins for both cur and next.
            foreach (var config in configs)
            {
                if (config.Min <= level && level <= config.Max)
                {
                    cur = config;
                }

                if (config.Min <= level + 1 && level + 1 <= config.Max)
                {
                    next = config;
                }
            }

            // No band holding level+1 means the drone is at its top level and cannot break any
            // more; a level outside every band also returns false.
            if (cur == null || next == null) return false;

            // Since cur contains level, this passes only when level sits exactly on the band's
            // Max. Example: band Index 1 covers 1-10, a band covers 11, level 10 and BreakLevel 0
            // give true; after breaking, BreakLevel 1 gives false.
            if (level < cur.Max) return false;

            return (ens?.BreakLevel ?? 0) < cur.Index;
        }

        /// <summary>
        /// 获取无人机属性（从角色获取）
        /// </summary>
        public Dictionary<string, Fix64> GetDroneAttr(Role role, int id, int level,
            int breakLevel, int starLevel, bool trueAttr, bool full, Dictionary<string, Fix64> dict = null)
        {
            var ens = role.DroneContainer.GetDrone(id);
            // ens may be null for a drone the role lacks; level, break and star still come from
            // the arguments, so stats can be previewed for any state.
            return GetDroneAttr(ens, id, level, breakLevel, starLevel, trueAttr, full, dict);
        }

        /// <summary>
        /// 获取无人机属性
        /// </summary>
        public Dictionary<string, Fix64> GetDroneAttr(DroneEns ens, int id, int level,
            int breakLevel, int starLevel, bool trueAttr, bool full, Dictionary<string, Fix64> dict = null)
        {
            var levelConfigs = DroneLevelConfigCategory.Instance.GetConfigs(id);
            var starConfigs = DroneStarConfigCategory.Instance.GetConfigs(id);

            // A caller-supplied dict is not cleared, so its existing entries are kept and this
            // drone's values go on top through AddValue.
            if (dict == null)
            {
                dict = new Dictionary<string, Fix64>()
                {
                    {"Atk", 0},
                    {"Hp", 0},
                    {"Def", 0},
                    {"Res", 0}
                };
            }

            var droneConfig = DroneConfigCategory.Instance.Get(id);
            dict.AddValue("Atk", droneConfig.Atk);
            dict.AddValue("Hp", droneConfig.Hp);
            dict.AddValue("Def", droneConfig.Def);
            dict.AddValue("Res", droneConfig.Res);

            // 计算等级属性
            foreach (var config in levelConfigs)
            {
                // Each band whose Min has been reached adds growth for (level - Min + 1) levels.
                // Example: band Min 11 and level 12 give delta 2, so that band adds 2 × (Atk +
                // SlotAtk) to Atk.
                if (level >= config.Min)
                {
                    int delta = level - config.Min + 1;
                    dict.AddValue("Atk", config.Atk * delta + config.SlotAtk * delta);
                    dict.AddValue("Hp", config.Hp * delta + config.SlotHp * delta);
                    dict.AddValue("Def", config.Def * delta + config.SlotDef * delta);
                    dict.AddValue("Res", config.Res * delta + config.SlotRes * delta);

                    // The band's one-off break bonus counts once breakLevel has reached that
                    // band's Index.
                    if (breakLevel >= config.Index)
                    {
                        dict.AddValue("Atk", config.BreakAtk);
                        dict.AddValue("Hp", config.BreakHp);
                        dict.AddValue("Def", config.BreakDef);
                        dict.AddValue("Res", config.BreakRes);
                    }
                }
            }

            // 计算星级属性
            foreach (var config in starConfigs)
            {
                // Star bands follow the same rule keyed on Level: star 3 against a band at Level 2
                // counts delta 2.
                if (starLevel >= config.Level)
                {
                    int delta = starLevel - config.Level + 1;
                    dict.AddValue("Atk", config.Atk * delta);
                    dict.AddValue("Hp", config.Hp * delta);
                    dict.AddValue("Def", config.Def * delta);
                    dict.AddValue("Res", config.Res * delta);
                }
            }

            // 是否获取真实属性, 判断无人机槽位状态
            int nextLevel = level + 1;
            // Slot bonuses come from the next level's config; at the top level there is none and
            // no slot bonus is added.
            var next = DroneLevelConfigCategory.Instance.GetConfig(id, nextLevel);
            if (next != null)
            {
                // trueAttr adds only the slots the drone has actually filled, in the same
                // slot-to-stat order as GetSlotAttrType; with no drone record nothing is added.
                if (trueAttr)
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        if (ens?.CheckDroneSlot(i) == true)
                        {
                            if (i == 1)
                            {
                                dict.AddValue("Atk", next.SlotAtk);
                            }
                            else if (i == 2)
                            {
                                dict.AddValue("Hp", next.SlotHp);
                            }
                            else if (i == 3)
                            {
                                dict.AddValue("Def", next.SlotDef);
                            }
                            else if (i == 4)
                            {
                                dict.AddValue("Res", next.SlotRes);
                            }
                        }
                    }
                }
                else if (full)
                {
                    // Reached only when trueAttr is false: full assumes all four slots filled, and
                    // with both flags false no slot bonus is included.
                    dict.AddValue("Atk", next.SlotAtk);
                    dict.AddValue("Hp", next.SlotHp);
                    dict.AddValue("Def", next.SlotDef);
                    dict.AddValue("Res", next.SlotRes);
                }
            }

            return dict;
        }

        /// <summary>
        /// 获取角色总无人机分数
        /// </summary>
        public int GetDroneTotalScore(Role role)
        {
            int score = 0;
            // Drones the role does not own add 0, since GetDroneScore scores a null record as 0.
            foreach (var id in DroneConfigCategory.Instance.Keys)
            {
                score += GetDroneScore(role, id);
            }
            return score;
        }

        /// <summary>
        /// 获取无人机分数（从角色获取）
        /// </summary>
        public int GetDroneScore(Role role, int id)
        {
            var ens = role.DroneContainer.GetDrone(id);
            return GetDroneScore(ens, id);
        }

        /// <summary>
        /// 获取无人机分数
        /// </summary>
        public int GetDroneScore(DroneEns ens, int id)
        {
            // Same banding as GetDroneAttr, but level, break and star are read from the record:
            // each reached band adds LevelScore per counted level plus BreakScore once broken, and
            // each reached star band adds Score per counted star.
            var levelConfigs = DroneLevelConfigCategory.Instance.GetConfigs(id);
            var starConfigs = DroneStarConfigCategory.Instance.GetConfigs(id);

            int score = 0;
            foreach (var config in levelConfigs)
            {
                if (ens != null && ens.Level >= config.Min)
                {
                    int delta = ens.Level - config.Min + 1;
                    score += config.LevelScore * delta;
                    if (ens.BreakLevel >= config.Index)
                    {
                        score += config.BreakScore;
                    }
                }
            }

            foreach (var config in starConfigs)
            {
                if (ens != null && ens.StarLevel >= config.Level)
                {
                    int delta = ens.StarLevel - config.Level + 1;
                    score += config.Score * delta;
                }
            }

            return score;
        }

        /// <summary>
        /// 检查无人机升级红点
        /// </summary>
        public bool CheckUpgradeRedDot(Role role, int id)
        {
            var droneConfig = DroneConfigCategory.Instance.Get(id);
            var ens = role.DroneContainer.GetDrone(id);
            var score = SingleComponent<DroneHelper>.Instance.GetDroneTotalScore(role);
            // The drone counts as locked, with no dot, while the role neither owns it nor has
            // reached its NeedScore in total drone score.
            if (score < droneConfig.NeedScore && ens == null)
            {
                return false;
            }
            
            int curLevel = ens?.Level ?? 0;
            var next = DroneLevelConfigCategory.Instance.GetConfig(id, curLevel + 1);
            var needBreak = SingleComponent<DroneHelper>.Instance.CheckNeedBreak(role, id);
            var needSlot = SingleComponent<DroneHelper>.Instance.CheckSlotAllSet(role, id);
            // No config for the next level means the drone is maxed.
            if (next == null) return false;
            // Order matters: a pending breakthrough takes priority, then a level-up once all four
            // slots are set, otherwise filling the remaining slots.
            if (needBreak)
            {
                // Breaking is affordable when item 1181 covers BreakCost and gold covers BreakGold
                // of the next level's config.
                int itemNum = role.GetItemNum(1181);
                if (itemNum < next.BreakCost || role.Profile.Gold < next.BreakGold)
                {
                    return false;
                }

                return true;
            }

            if (needSlot)
            {
                // The level-up is paid with the same item, checked against LevelCost and
                // LevelGold.
                int itemNum = role.GetItemNum(1181);
                if (itemNum < next.LevelCost || role.Profile.Gold < next.LevelGold)
                {
                    return false;
                }

                return true;
            }

            // Slot cost scales with unset slots: SlotCost 5 with 3 empty slots needs 15 of item
            // 1180; gold is not checked on this path.
            int slotCost = next.SlotCost * SingleComponent<DroneHelper>.Instance.GetNeedSetSlotNum(role, id);
            int need = role.GetItemNum(1180);
            if (need < slotCost)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查无人机星级红点
        /// </summary>
        public bool CheckStarLevelRedDot(Role role, int id)
        {
            var droneConfig = DroneConfigCategory.Instance.Get(id);
            var ens = role.DroneContainer.GetDrone(id);
            var score = SingleComponent<DroneHelper>.Instance.GetDroneTotalScore(role);
            if (score < droneConfig.NeedScore && ens == null)
            {
                return false;
            }
            
            // An unlocked drone the role does not own starts from star 0, so star 1 is the config
            // looked up.
            var curStarLevel = ens?.StarLevel ?? 0;
            var next = DroneStarConfigCategory.Instance.GetConfig(id, curStarLevel + 1);
            if (next == null) return false;
            // Each star step also needs the role's total drone score to reach that step's
            // NeedScore before item 1182 is checked against Cost.
            if (score < next.NeedScore) return false;

            int need = role.GetItemNum(1182);
            if (need < next.Cost)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取槽位属性类型
        /// </summary>
        public string GetSlotAttrType(int slot)
        {
            // Slots 1 to 3 map to Atk, Hp and Def; any other value, including 0 or 5, falls
            // through to Res.
            if (slot == 1)
            {
                return "Atk";
            }
            if (slot == 2)
            {
                return "Hp";
            }
            if (slot == 3)
            {
                return "Def";
            }
            return "Res";
        }

        /// <summary>
        /// 根据技能ID获取主ID对应的无人机配置
        /// </summary>
        /// <param name="skillId">技能ID</param>
        /// <returns>无人机ID，如果没找到返回0</returns>
        public int GetDroneIdBySkill(int skillId)
        {
            // 通过技能ID找到技能配置
            var skillConfig = UnitSkillConfigCategory.Instance.GetSkill(skillId);
            if (skillConfig == null)
            {
                return 0;
            }

            // The drone id is MainID minus a fixed offset; when no drone config is returned for
            // it, an error is logged and 0 is returned.
            int id = skillConfig.MainID - 100500;
            // 通过主ID换算出无人机配置
            var droneConfig = DroneConfigCategory.Instance.Get(id);
            if (droneConfig == null)
            {
                Log.Error($"DroneConfig not found for ID: {id}");
            }
            else
            {
                return droneConfig.Id;
            }
            
            return 0;
        }
        
        public int GetDroneModelBySkill(int skillId)
        {
            // A missing skill or drone gives id 0; when the lookup for that id returns null the
            // model falls back to 0.
            var droneId = GetDroneIdBySkill(skillId);
            var droneConfig = DroneConfigCategory.Instance.Get(droneId);
            return droneConfig?.Model ?? 0;
        }
    }
}
