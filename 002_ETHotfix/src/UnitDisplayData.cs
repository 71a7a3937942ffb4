/*
 * Holds pooled display data for a unit: clickable part widths, the configured model name, and a
 * model name recorded alongside it. It also keeps a table of growth-stage models keyed by level.
 * RefreshModels loads that table from a flat array, and RefreshConfigModel(level, model) uses it
 * to replace the configured model by level.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public partial class UnitDisplayData : Pool<UnitDisplayData>
    {
        public string ConfigModel { get; private set; }
        public string RecordModel { get; private set; }
        public Dictionary<int, string> GrowModel { get; private set; } //成长阶段模板
        public Fix64 CurWidth; //当前点击宽度
        public Fix64 BodyWidth;
        public Fix64 HeadWidth;
        public Fix64 MiddleWidth;
        public Fix64 ArmorWidth;

        /// <summary>
        /// Returns the growth-stage dictionary to Pools and zeroes every width, so the next Take
        /// starts clean.
        /// </summary>
        public override void Dispose()
        {
            CurWidth = Fix64.zero;
            BodyWidth = Fix64.zero;
            HeadWidth = Fix64.zero;
            MiddleWidth = Fix64.zero;
            ArmorWidth = Fix64.zero;
            ConfigModel = null;
            RecordModel = null;
            Pools.Release(GrowModel);
            GrowModel = null;
            base.Dispose();
        }

        /// <summary>
        /// The models array is read as flat pairs of level and model. For example, {1, 1001, 20,
        /// 1002} maps level 1 to "1001" and level 20 to "1002". The dictionary is created here only
        /// if it is missing.
        /// </summary>
        public void RefreshModels(int[] models)
        {
            if (models.Length == 0)
            {
                return;
            }
            for (int i = 0; i < models.Length; i += 2)
            {
                if (GrowModel == null)
                {
                    GrowModel = Pools.GetDict<int, string>();
                }
                GrowModel[models[i]] = models[i + 1].ToString();
            }
        }

        public void RefreshConfigModel(string model)
        {
            ConfigModel = model;
        }

        /// <summary>
        /// Starts from the given model, then walks the stage table. Any stage whose key is above
        /// the level is skipped; otherwise that stage's model is taken and the callback returns
        /// false. RecordModel then takes the resulting model.
        /// </summary>
        public void RefreshConfigModel(int level, string model)
        {
            ConfigModel = model;
            if (GrowModel != null)
            {
                GrowModel.Foreach((key, value) =>
                {
                    if (level < key)
                    {
                        return true;
                    }
                    ConfigModel = value;
                    return false;
                });
            }
            RecordModel = ConfigModel; //默认大招为宿主模型
        }

        /// <summary>
        /// Create always attaches a fresh pooled dictionary, so RefreshModels never has to create
        /// one for instances built this way.
        /// </summary>
        public static UnitDisplayData Create()
        {
            var display = Take();
            display.GrowModel = Pools.GetDict<int, string>();
            return display;
        }
    }
}
