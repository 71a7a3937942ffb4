/*
 * Loads the picture reward table and tells whether the next reward level can be claimed.
 */
using System;

namespace ETHotfix
{
    [ETModel.ConfigAttribute(-1073741568)]
    public class UnitPictureRewardConfigCategory : ETModel.ACategory<UnitPictureRewardConfig>
    {
        public static UnitPictureRewardConfigCategory Instance;

        /// <summary>
        /// The next level is the profile's PictureRewardLevel plus one. No row at that level means
        /// nothing is left; otherwise the player's picture score must reach NeedScore. E.g. level
        /// 2, with row 3 needing 100 and a score of 100, gives true.
        /// </summary>
        public bool HaveNewReward(ETModel.Role role)
        {
            
            var cur = role.GetPictureScore();
            
            var config = Get(role.Profile.PictureRewardLevel+1);
            if (config == null)
                return false;
            
            if (cur < config.NeedScore)
                return false;
            
            return true;
        }

        #region 配置类


        public override Type ConfigType
        {
            get
            {
                return typeof(ETHotfix.UnitPictureRewardConfig);
            }
        }

        public override String ConfigFile
        {
            get
            {
                return "Unit/UnitPictureRewardConfig";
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
