/*
 * Stores the player's wished shape. It rejects a zero id, a repeat of the current wish, a quality
 * below Red, and shapes that are disabled or limited.
 */
using ETModel;

namespace ETHotfix {
    public class CMD_ARK_WISHSHAPE:RoleCommand {
        public override ushort GetMsgID() {
            return 7561;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int shapeId = args.QueryInt ("s");
            if (shapeId == 0) {
                return ResponseUtil.CommonError ("ArkLab_Shape_NoWish");
            }

            // The config lookup happens only after the id and repeat checks have passed.
            if (player.Profile.WishShape == shapeId) {
                return ResponseUtil.CommonError ("ArkLab_Shape_Wished");
            }
            
            var shapeConfig = ShapesConfigCategory.Instance.Get(shapeId);
            // Shapes are refused only when their quality compares below Red, so Red and anything
            // above it pass.
            if (shapeConfig.Quality.IsQualitySmaller(Quality.Red)) {
                return ResponseUtil.CommonError ("ArkLab_Shape_QualityLimit");
            }

            if (shapeConfig.IsDisable() || shapeConfig.IsLimit) {
                return ResponseUtil.CommonError ("Data_Error");
            }

            player.Profile.WishShape = shapeId;
            return await ResponseUtil.SuccessTask();
        }
    }
}
