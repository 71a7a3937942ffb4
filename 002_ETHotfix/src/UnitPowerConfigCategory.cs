/*
 * Loads the unit power table and turns a unit's quality into a power value or an attribute bonus.
 * m_PartQualities, fixed in OnInitialized, lists the quality codes that carry bonuses. A code's
 * position in that list is the index into a row's Hp, Atk and Def arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public class UnitPowerConfigCategory : ETModel.ACategory<UnitPowerConfig>
    {
        public static UnitPowerConfigCategory Instance;
        private List<int> m_PartQualities;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Nine codes, so positions 0 to 8; e.g. 31 maps to index 3 and 44 to index 8.
            m_PartQualities = new List<int>() { 1, 2, 3, 31, 32, 41, 42, 43, 44, };
        }

        /// <summary>
        /// Reads the column whose name is the Quality enum name of quality; a missing unit row
        /// gives 0.
        /// </summary>
        public int GetPower(int unitId, int quality)
        {
            var cfg = Get(unitId);
            return cfg?.QueryInt(((Quality) quality).ToString()) ?? 0;
        }

        /// <summary>
        /// Returns 0 for a quality not in m_PartQualities or for a missing row, and Res shares the
        /// Def array. An index past the array end is clamped to the last entry: quality 44 (index
        /// 8) against a five-value array reads values[4].
        /// </summary>
        public float GetAddition(int unitId, int quality, UnitAttribute type)
        {
            if (!m_PartQualities.Contains(quality)) return 0;
            var cfg = Get(unitId);
            if (cfg != null)
            {
                float[] values = null;
                switch (type)
                {
                    case UnitAttribute.Hp:
                        values = cfg.Hp;
                        break;
                    case UnitAttribute.Atk:
                        values = cfg.Atk;
                        break;
                    case UnitAttribute.Def:
                        values = cfg.Def;
                        break;
                    case UnitAttribute.Res:
                        values = cfg.Def;
                        break;
                }

                int index = m_PartQualities.IndexOf(quality);

                if (values != null)
                {
                    if (index >= values.Length)
                    {
                        index = values.Length - 1;
                    }
                    else if (index < 0)
                    {
                        index = 0;
                    }

                    return values[index];
                }
            }

            return 0;
        }

        /// <summary>
        /// Sums Hp, Atk and Def over the parts, skipping units without a row. Unlike GetAddition,
        /// there is no check or clamping here, so each part's quality must be in m_PartQualities
        /// and within the arrays, or the indexing throws.
        /// </summary>
        public (Fix64, Fix64, Fix64) GetMaxAddition(List<UnitEns> parts)
        {
            if (parts == null || parts.Count == 0)
                return ((Fix64) 0, (Fix64) 0, (Fix64) 0);
            Fix64 hp = (Fix64) 0;
            Fix64 atk = (Fix64) 0;
            Fix64 def = (Fix64) 0;
            foreach (var item in parts)
            {
                var cfg = Get(item.UnitId);
                if (cfg != null)
                {
                    int index = m_PartQualities.IndexOf(item.Quality);
                    hp += cfg.Hp[index];
                    atk += cfg.Atk[index];
                    def += cfg.Def[index];
                }
            }


            // The sums are rebuilt from their flt_value fields before returning.
            return ((Fix64) hp.flt_value, (Fix64) atk.flt_value, (Fix64) def.flt_value);
        }
        #region 配置类

        public override Type ConfigType
        {
            get
            {
                return typeof(ETHotfix.UnitPowerConfig);
            }
        }

        public override String ConfigFile
        {
            get
            {
                return "Unit/UnitPowerConfig";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
        #endregion
    }
}
