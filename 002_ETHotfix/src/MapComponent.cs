/*
 * Places battle objects in world space. Each battle type gets its own vertical band, set up in
 * Awake as type times 100. Castle, enemy, wall and door positions are fixed offsets inside that
 * band. Player-type battles, listed in IsPlayerBattle, get extra x and y shifts. Unit heights and
 * depth values are also taken relative to the band, so several battles can share one world without
 * overlapping.
 */
using System.Collections.Generic;
using ETModel;
using UnityEngine;
namespace ETHotfix
{
    [ObjectSystem]
    public class MapComponentSystem : AwakeSystem<MapComponent>
    {
        public override void Awake(MapComponent self)
        {
            self.Awake();
        }
    }

    public class MapComponent : SingleComponent<MapComponent>
    {
        public static Fix64 CastleSize = (Fix64)2.7f;

        public void Awake()
        {
            // Covers types 0 to 999; type 3 maps to a height of 300.
            m_BattleHeights = new Dictionary<int, int>();
            for (int i = 0, length = 1000; i < length; i++)
            {
                m_BattleHeights.Add(i, i * 100);
            }
        }

        /// <summary>
        /// 门坐标
        /// </summary>
        public Vector3 GetDoorPosition(BattleType battleType)
        {
            // For type 3 the door is at (6.4, 296.4, 0); Explore battles move it to x 8.4.
            Vector3 result = new Vector3(6.4f, GetBattleHeight((int)battleType) - 3.6f, 0);
            if (battleType == BattleType.Explore)
            {
                result.x += 2f;
            }
            return result;
        }

        public Vector2 GetCastlePosition(BattleType battleType)
        {
            // Player castle base is (-3.7, height - 3.1); player battles move it to x -4.9 and add
            // PlayerBattleOffsetY to y.
            Vector2 position = new Vector2(-3.7f, -3.1f);
            position.y += GetBattleHeight((int)battleType);

            if (IsPlayerBattle(battleType))
            {
                position.x -= 1.2f;
                position.y += GlobalConstant.PlayerBattleOffsetY.flt_value;
            }

            return position;
        }

        /// <summary>
        /// 敌方主堡位置
        /// </summary>
        public Vector2 GetEnemyPosition(BattleType battleType)
        {
            var postion = GetCastlePosition(battleType);
            // The enemy castle mirrors the player castle across x = 0, so x becomes 3.7 or 4.9.
            postion.x = -postion.x;
            return postion;
        }

        #region 技能范围y上的偏移
        /// <summary>
        /// 技能范围y上的偏移
        /// </summary>
        public Fix64 GetSkillYOffset(BattleType battleType)
        {
            bool isPlayerBattle = IsPlayerBattle(battleType);
            if (!isPlayerBattle)
            {
                // Only player-type battles shift skill ranges in y.
                return Fix64.zero;
            }
            return GlobalConstant.PlayerBattleOffsetY;
        }

        /// <summary>
        /// 技能范围y上的不同
        /// </summary>
        public Fix64 GetCastleUnitZ(BattleType battleType)
        {
            var zOffset = GlobalConstant.MiddleStart;
            if (IsPlayerBattle(battleType))
            {
                zOffset += GlobalConstant.PlayerBattleOffsetY;
            }
            // Same depth formula as GetWorldZ applied to the band-relative y, minus 0.2.
            var realDepth = (zOffset + 10) * 20 - 0.2f;
            return realDepth;
        }
        #endregion

        /// <summary>
        /// 敌出生位置
        /// </summary>
        public Vector2 GetEnemyBirthPosition(BattleType battleType)
        {
            // Enemies spawn 10 units to the right of the enemy castle.
            return this.GetEnemyPosition(battleType) + new Vector2(10f, 0f);
        }

        /// <summary>
        /// 阻挡位置
        /// </summary>
        public Vector2 GetWallPosition(BattleType battleType)
        {
            // The wall stands 2 units to the right of the enemy castle, and its spawn point is 10
            // further, 12 from the castle.
            return this.GetEnemyPosition(battleType) + new Vector2(2f, 0f);
        }

        /// <summary>
        /// 阻挡出生位置
        /// </summary>
        public Vector2 GetWallBirthPosition(BattleType battleType)
        {
            return this.GetWallPosition(battleType) + new Vector2(10f, 0f);
        }

        #region 每种战斗类型的整体的 Y 值
        private Dictionary<int, int> m_BattleHeights;

        public int GetBattleHeight(int battleType)
        {
            // Before Awake has built the table, every type reads as height 0.
            if (m_BattleHeights == null)
            {
                return 0;
            }
            if (m_BattleHeights.ContainsKey(battleType))
            {
                return m_BattleHeights[battleType];
            }
            // Types missing from the table log an error and fall back to height 0.
            Log.Error($"不存在战斗-->{battleType}");
            return 0;
        }

        /// <summary>
        /// 获取召唤(buff)部队主堡y值
        /// </summary>
        public Fix64 GetLoadY(int row, bool isLand, BaseBattleField battleField, bool isMiddle = false)
        {
            var random = battleField.BattleInfo.FightRandom;
            // Row spacing plus a small jitter from the battle's FightRandom, placed inside the
            // battle's band.
            Fix64 result = row * GlobalConstant.RowInteval + ((random.Next(10) / 100F) + GetBattleHeight((int)battleField.BattleType));
            // Land takes precedence over isMiddle; otherwise the air start is added.
            if (isLand)
            {
                result += GlobalConstant.LandStart;
            }
            else if (isMiddle)
            {
                result += GlobalConstant.MiddleStart;
            }
            else
            {
                result += GlobalConstant.AirStart;
            }
            if (IsPlayerBattle(battleField.BattleType))
            {
                result += GlobalConstant.PlayerBattleOffsetY;
            }

            return result;
        }
        #endregion

        public Fix64 GetWorldZ(Fix64 y, int battleType)
        {
            // Example: y 302 in type 3's band gives a relative 2, so z is (2 + 10) * 20 = 240.
            var height = y - GetBattleHeight(battleType);
            // 这里的10写配置里的行数
            height = (height + 10) * 20;
            return height;
        }

        /// <summary>
        /// 获取本方最大行数
        /// </summary>
        public int GetMaxRow(int site)
        {
            // Sites 1 and 4 count as land.
            var isLand = site == 1 || site == 4;
            return GetMaxRow(isLand);
        }

        /// <summary>
        /// 获取本方最大行数
        /// </summary>
        public int GetMaxRow(bool isLand)
        {
            if (!isLand)
            {
                // Air rows max out at 8 and land rows at 10.
                return 8;
            }

            return 10;
        }

        /// <summary>
        /// no is 1-based: ["A","B"] with no 2 gives "MapItem_B", or "UIMapItem_B" for UI; null if
        /// no is out of range.
        /// </summary>
        public static string GetMapItem(string[] array, int no, bool isUI)
        {
            string res = null;
            if (array != null && no > 0 && array.Length >= no)
            {
                res = "MapItem_" + array[no - 1];
                if (isUI)
                    res = "UI" + res;
            }
            return res;
        }
        /// <summary>
        /// Battle types listed here count as player battles and get the player offsets used above.
        /// </summary>
        public static bool IsPlayerBattle(BattleType battleType)
        {
            switch (battleType)
            {
                case BattleType.Ladder:
                case BattleType.Abyss:
                case BattleType.Tower:
                case BattleType.RaceTower:
                case BattleType.Trial:
                case BattleType.ExercisePvp:
                case BattleType.Duel:
                case BattleType.LegionWar:
                case BattleType.LegionWarRaid:
                case BattleType.CastlePeak:
                case BattleType.ZoneDan:
                case BattleType.CastleTrainCamp:
                case BattleType.ThemeDisplay:
                case BattleType.RallyMatch:
                case BattleType.GodRegion:
                case BattleType.DiceMapPvp:
                case BattleType.TrialTowerSingle:
                case BattleType.TrialTowerAll:
                case BattleType.ZoneCup:
                case BattleType.ThemeHeroPVP:
                case BattleType.GloryJourney:
                case BattleType.PvPDisplay:
                case BattleType.HeroPoetry:
                case BattleType.LegionCup:
                case BattleType.ChallengeSingle:
                case BattleType.HolyVault:
                case BattleType.GodFall:
                case BattleType.Maze:
                case BattleType.JobTrial:
                case BattleType.ZoneDestinyArena:
                case BattleType.ZoneDestinyArenaCup:
                case BattleType.VoidClash:
                case BattleType.CampWar:
                case BattleType.PlayerTest:
                    return true;
                default:
                    return false;
            }
        }

        public static int GetEngramForgeUpper(TeamType teamType = TeamType.Player)
        {
            RoleTeamConfig roleTeamConfig = RoleTeamConfigCategory.Instance.GetConfig(teamType);
            // Falls back to 4 unless the team config sets a positive EngramSkill.
            int limit = 4;
            if (roleTeamConfig != null && roleTeamConfig.EngramSkill > 0)
            {
                limit = roleTeamConfig.EngramSkill;
            }

            return limit;
        }
    }
}
