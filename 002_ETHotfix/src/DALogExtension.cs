using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The data platform's logs (DA) in the form the commands call them: on the player or role.
    /// </summary>
    public static class DALogExtension
    {
        /// <summary>
        /// 纹章/圣痕操作日志 (DA.LogEmblem); the commands that give no feed type are the emblem (纹章) ones.
        /// </summary>
        public static void LogEmblem(this Player self, int type, int itemId, string itemIID, int quality, int rate, int lv, int nLv, int resetValue, List<string> skills, List<string> nSkills, string reason, string feedType = "纹章", int num = 0)
        {
            DA.LogEmblem(self, type, itemId, itemIID, quality, rate, lv, nLv, resetValue, skills, nSkills, reason, feedType, num);
        }

        /// <summary>
        /// 纹章/圣痕穿戴日志 (DA.LogEquipEmblem)
        /// </summary>
        public static void LogEquipEmblem(this Player self, int type, int unitId, string unitIID, int slot, int emblemId, string emblemIID, DData emblemData, int emblemNId, string emblemNIID, DData emblemNData, string eqType)
        {
            DA.LogEquipEmblem(self, type, unitId, unitIID, slot, emblemId, emblemIID, emblemData, emblemNId, emblemNIID, emblemNData, eqType);
        }

        /// <summary>
        /// 堡垒天赋强化日志 (DA.LogCastleEngine)
        /// </summary>
        public static void LogCastleEngine(this Role self, int beforeLevel)
        {
            DA.LogCastleEngine(self, beforeLevel);
        }
    }
}
