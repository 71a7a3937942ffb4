/*
 * Indexes the unit picture rows by quality and answers picture questions for a unit: the row at a
 * picture level, stat totals up to a level, the quality a level reaches, whether a picture has a
 * pending event, and caps. OnInitialized fills a full list and one list per quality, and most
 * queries start from GetPictureConfigs and filter by Lv. Player state comes in through
 * Player.GetRecord, keyed by RecordType and unit id. A picture level of 0 is treated as not
 * activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public class UnitPictureConfigCategory : ETModel.ACategory<UnitPictureConfig>
    {
        /// <summary>
        /// Holds all rows and is returned for a quality outside 0 to 3.
        /// </summary>
        private List<UnitPictureConfig> m_PictureList;

        /// <summary>
        /// Rows grouped by their Quality column; a row of any other quality lands only in
        /// m_PictureList.
        /// </summary>
        private List<UnitPictureConfig> m_SuitableListGreen;
        private List<UnitPictureConfig> m_SuitableListBlue;
        private List<UnitPictureConfig> m_SuitableListPurple;
        private List<UnitPictureConfig> m_SuitableListOrange;
        
        public static UnitPictureConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_PictureList = new List<UnitPictureConfig>();
            m_SuitableListGreen = new List<UnitPictureConfig>();
            m_SuitableListBlue = new List<UnitPictureConfig>();
            m_SuitableListPurple = new List<UnitPictureConfig>();
            m_SuitableListOrange = new List<UnitPictureConfig>();
            // Rows keep the dictionary's enumeration order within each list.
            this.dict.Foreach((key, value) =>
            {
                m_PictureList.Add(value);
                if (value.Quality == (int)Quality.Green)
                    m_SuitableListGreen.Add(value);
                if (value.Quality == (int)Quality.Blue)
                    m_SuitableListBlue.Add(value);
                if (value.Quality == (int)Quality.Purple)
                    m_SuitableListPurple.Add(value);
                if (value.Quality == (int)Quality.Orange)
                    m_SuitableListOrange.Add(value);
            });
        }
        /// <summary>
        /// Maps 0 to 3 to the green, blue, purple and orange lists; any other value returns every
        /// row.
        /// </summary>
        public List<UnitPictureConfig> GetPictureConfigs(int quality)
        {
            switch (quality)
            {
                case 0:
                    return m_SuitableListGreen;
                case 1:
                    return m_SuitableListBlue;
                case 2:
                    return m_SuitableListPurple;
                case 3:
                    return m_SuitableListOrange;
            }
            return m_PictureList;
        }
        //通过系列配置表里，得到该系列的新等级
        public UnitPictureConfig GetNewConfig(int quality, int pictureLv)
        {
            // Returns null when pictureLv is beyond the list's top Lv or when no row has that
            // level. Max throws if the list is empty.
            if (pictureLv > GetPictureConfigs(quality).Max(a => a.Lv))
                return null;
            var newConfig = GetPictureConfigs(quality).Find(a => a.Lv == pictureLv);
            if (newConfig == null)
                return null;
            return newConfig;
        }

        //通过系列配置表，得到该系列已经达到的配置表
        public List<UnitPictureConfig> GetOldPictureConfigs(int quality, int pictureLv)
        {
            // E.g. pictureLv 3 returns the rows with Lv 1, 2 and 3.
            return GetPictureConfigs(quality).FindAll(a => a.Lv <= pictureLv);
        }
        
        //通过得到的配置表，确定属性
        public int GetOldValue(List<UnitPictureConfig> configs, int addValue, PictureValueType type)
        {
            int oldValue = addValue;
            for (int i = 0; i < configs.Count; i++)
            {
                switch (type)
                {
                    case PictureValueType.Attack:
                        oldValue += configs[i].Atk;
                        break;
                    case PictureValueType.Hp:
                        oldValue += configs[i].Hp;
                        break;
                    case PictureValueType.Defend:
                        oldValue += configs[i].Def;
                        break;
                    case PictureValueType.Score:
                        oldValue += configs[i].Score;
                        break;
                }
            }
            return oldValue;
        }
        
        /// <summary>
        /// Single-row form of the sum above.
        /// </summary>
        public int GetOldValue(UnitPictureConfig config, int addValue, PictureValueType type)
        {
            int oldValue = addValue;
            switch (type)
            {
                case PictureValueType.Attack:
                    oldValue += config.Atk;
                    break;
                case PictureValueType.Hp:
                    oldValue += config.Hp;
                    break;
                case PictureValueType.Defend:
                    oldValue += config.Def;
                    break;
                case PictureValueType.Score:
                    oldValue += config.Score;
                    break;
            }
            return oldValue;
        }

        /// <summary>
        /// Sums the type column of every row of the unit's quality with Lv up to prictureLv. E.g.
        /// rows Lv 1 to 3 with Hp 100, 150 and 200 and prictureLv 2 give 250.
        /// </summary>
        public int GetPictureValue(int id, PictureValueType type,int prictureLv)
        {
            var ret = 0;
            var unit = UnitConfigCategory.Instance.Get(id);
            var configs = GetPictureConfigs(unit.Quality);
            for (var i = 0; i < configs.Count; i++)
            {
                var config = configs[i];
                if (config.Lv <= prictureLv)
                {
                    ret += GetOldValue(config, 0, type);
                }
            }
            return ret;
        }

        /// <summary>
        /// Totals the value over every unit listed in the picture sort table, each at the picture
        /// level recorded for the player.
        /// </summary>
        public int GetPictureValueAll(PictureValueType type,ETModel.Player player)
        {
            var ids = UnitPictureSortConfigCategory.Instance.GetKeys();
            var ret = 0;
            for (var i = 0; i < ids.Length; i++)
            {
                ret += GetPictureValue(ids[i], type,player.GetRecord((int)RecordType.PictureUnlockLevel, ids[i]));
            }

            return ret;
        }

        /// <summary>
        /// isNext asks about the following level. With no rows the answer is Green, and at level 0
        /// it is the first row's Quality. Otherwise a row with that level must exist, because
        /// GetNewConfig returns null for a missing level and its ToQuality is then read.
        /// </summary>
        public Quality GetPictureStar(UnitConfig unit,  int pictureLv, bool isNext = false)
        {
            if (isNext)
            {
                pictureLv += 1;
            }

            var configs = GetPictureConfigs(unit.Quality);
            
            if (configs.Count == 0 || pictureLv == 0)
            {
                if (pictureLv == 0 && configs.Count > 0)
                {
                    return (Quality)configs[0].Quality;
                }
                return Quality.Green;
            }
          
            var cfg = GetNewConfig(unit.Quality, pictureLv);
            // A non-zero ToQuality overrides the row's own Quality.
            if (cfg.ToQuality != 0)
            {
                return (Quality)cfg.ToQuality;
            }
            return (Quality)cfg.Quality;
        }

        /// <summary>
        /// Returns the position in units of the first owned unit with a pending picture event, or
        /// -1 if none. An event is pending when the picture is still at level 0, or when the
        /// recorded target quality is above the unit's base quality and the current level's row has
        /// a lower ToQuality.
        /// </summary>
        public int GetHaveEventIndex(int[] units,ETModel.Player player)
        {
            for (var i = 0; i < units.Length; i++)
            {
                var unit = UnitConfigCategory.Instance.Get(units[i]);
                var haveUnit = player.GetRecord((int)RecordType.HaveUnitIds,units[i]) > 0;
                var pictureLv = player.GetRecord((int)RecordType.PictureUnlockLevel,units[i]);
                var pictureToQuality =player.GetRecord((int)RecordType.PictureToQuality,units[i]);
                // Charger units keep their target quality under a separate record type.
                if (unit.UnitType == UnitType.Charger)
                    pictureToQuality = player.GetRecord((int)RecordType.ChangerPictureToQuality, units[i]);
                if (haveUnit)
                {
                    if (pictureLv == 0)
                        return i;
                    if (pictureToQuality.IsQualityGreater(unit.Quality) && GetNewConfig(unit.Quality, pictureLv).ToQuality.IsQualitySmaller(pictureToQuality))
                        return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same test as GetHaveEventIndex for one unit, but it does not require the recorded
        /// quality to exceed the unit's base quality; unowned units give false.
        /// </summary>
        public bool GetUnitIsHaveEvent(int id,ETModel.Player player)
        {
            var unit = UnitConfigCategory.Instance.Get(id);
            var haveUnit = player.GetRecord((int)RecordType.HaveUnitIds, id) > 0;
            if (!haveUnit)
            {
                return false;
            }
            var pictureLv = player.GetRecord((int)RecordType.PictureUnlockLevel,id);
            var pictureToQuality = player.GetRecord((int)RecordType.PictureToQuality, id);
            if (unit.UnitType == UnitType.Charger)
                pictureToQuality = player.GetRecord((int)RecordType.ChangerPictureToQuality, id);
            if (haveUnit)
            {
                if (pictureLv == 0 || GetNewConfig(unit.Quality, pictureLv).ToQuality.IsQualitySmaller(pictureToQuality))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Level 0 is never max, and a quality with at most one row is always max. Otherwise max
        /// means the row at exactly pictureLv raises the unit to its highest quality from
        /// UnitQualityConfigCategory.
        /// </summary>
        public bool GetIsMaxLv(int unitID,int quality, int pictureLv)
        {
            if (pictureLv == 0)
                return false;
            int maxquality = UnitQualityConfigCategory.Instance.GetMaxQuality(unitID);
            var configs = GetPictureConfigs(quality);
            if (configs.Count <= 1)
            {
                return true;
            }

            foreach (var item in configs)
            {
                if (item.ToQuality == maxquality && item.Lv == pictureLv)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when some row above pictureLv still raises the unit to maxQuality; level 0 gives
        /// false.
        /// </summary>
        public bool GetIsNeedUp(int quality,int pictureLv,int maxQuality)
        {
            if (pictureLv == 0)
                return false;
            var configs = GetPictureConfigs(quality);
            foreach (var item in configs)
            {
                if (item.ToQuality == maxQuality && item.Lv>pictureLv)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as GetIsNeedUp without the level 0 exclusion, so level 0 can return true when
        /// such a row exists.
        /// </summary>
        public bool GetIsNeedUpOrAct(int quality, int pictureLv, int maxQuality)
        {
            var configs = GetPictureConfigs(quality);
            foreach (var item in configs)
            {
                if (item.ToQuality == maxQuality && item.Lv > pictureLv)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the next level clamped to the top Lv: with a top Lv of 5, level 4 gives 5 and
        /// level 5 stays 5. Max throws on an empty list.
        /// </summary>
        public int GetNextLv(int quality, int pictureLv)
        {
            pictureLv += 1;
            if (pictureLv > GetPictureConfigs(quality).Max(a => a.Lv))
            {                
                pictureLv = GetPictureConfigs(quality).Max(a => a.Lv);
            }
            return pictureLv;
        }

        /// <summary>
        /// Counts the sort-table units whose recorded picture level is non-zero.
        /// </summary>
        public int GetActivation(ETModel.Player player)
        {
            var activation = 0;
            var ids = UnitPictureSortConfigCategory.Instance.GetKeys();
            foreach (var item in ids)
            {
                activation+= player.GetRecord((int)RecordType.PictureUnlockLevel, item)!=0?1:0;
            }
            return activation;
        }
        #region 配置类

        public override Type ConfigType
        {
            get
            {
                return typeof(UnitPictureConfig);
            }
        }

        public override String ConfigFile
        {
            get
            {
                return "Unit/UnitPictureConfig";
            }
        }

        /// <summary>
        /// Publishes this table as Instance once base loading finishes.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
        #endregion
    }
}
