/*
 * Runs a secret-map battle that takes its chapter and level from a config, logs the map position
 * values and applies a set of player-camp attributes stored in Attrs. FillData restores the fields
 * from the same keys that OnEnterBattle writes. RefreshBuffs copies each applied attribute into
 * the log's "attr" entry, which is the key FillData reads Attrs from.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class SecretMapBattleField : NormalBattleField
    {

        public int SecretMapChapter;
        public int SecretMapLevel;
        public int TriggerPos;
        public SecretMapConfig Config;
        public int Layer;
        public DData Attrs;
        
        public override BattleType BattleType
        {
            get { return BattleType.SecretMap; }
        }

        public override TeamType TeamType
        {
            get { return TeamType.SecretMap; }
        }
        
        public override bool BeforeBattleResult
        {
            // Returns false when BattleInfo or Player is null.
            get { return this.BattleInfo?.Player?.SecretMapInfo.IsUnlockJump() ?? false; }
        }
        
        protected override void OnAwake()
        {
            base.OnAwake();
        }
        
        protected override void OnEnterBattle()
        {
            if (!this.BattleInfo.IsTestBattle)
            {
                // Test battles keep the chapter and level they were given. Otherwise, a positive
                // LvType maps the level through GetLevelChapter into a chapter plus an in-chapter
                // level, and any other LvType uses chapter 55000.
                if (Config.LvType > 0)
                {
                    this.BattleInfo.Chapter =  SingleComponent<LevelHelper>.Instance.GetLevelChapter(this.BattleInfo.Level, out var level);
                    this.BattleInfo.Level = level;
                }
                else
                {
                    this.BattleInfo.Chapter = 55000;
                }
            }
            base.OnEnterBattle();
            this.BattleTime = 180;
            FillLogDb.SetInt("scpt", SecretMapChapter);
            FillLogDb.SetInt("slv", SecretMapLevel);
            FillLogDb.SetInt("spos", TriggerPos);
            FillLogDb.SetInt("slayer", Layer);
            FillLogDb.SetInt("sid", Config.Id);
            // Runs after base.OnEnterBattle, so the attributes are applied on top of the base
            // setup.
            RefreshBuffs();
        }

        public override void FillData(DData data)
        {
            base.FillData(data);
            SecretMapChapter = data.QueryInt("scpt");
            SecretMapLevel = data.QueryInt("slv");
            TriggerPos = data.QueryInt("spos");
            Layer = data.QueryInt("slayer");

            var id = data.QueryInt("sid");
            // Config is looked up from the stored id; OnEnterBattle reads Config.LvType and
            // Config.Id, so this lookup has to resolve.
            Config = SecretMapConfigCategory.Instance.Get(id);
            
            Attrs = data.QueryData("attr");
        }

        private void RefreshBuffs()
        {
            // Clearing the Breakthrough group and the logged "attr" first means repeated calls
            // replace the attributes instead of stacking them.
            ClearCampAttrGroup(BattleCamp.Player, (long) RefreshAttrType.Breakthrough);
            this.FillLogDb.Remove("attr");
            
            if (this.Attrs == null)
            {
                return;
            }

            foreach (string key in this.Attrs.Keys)
            {
                RefreshAttr(key, this.Attrs.QueryFix64(key));
            }
        }
        
        /// <summary>
        /// Logs the value for every key, even an empty one, but applies it to the camp only for a
        /// non-empty key; the return value is always false.
        /// </summary>
        private bool RefreshAttr(string key, Fix64 value)
        {
            var attrData = this.FillLogDb.QueryData("attr");
            if (attrData == null)
            {
                attrData = new DData();
                this.FillLogDb.SetData("attr", attrData);
            }

            attrData.SetFix64(key, value);
            if (!string.IsNullOrEmpty(key))
            {
                RefreshCampAttr(BattleCamp.Player, key, value, (long) RefreshAttrType.Breakthrough);
            }

            return false;
        }
    }
}
