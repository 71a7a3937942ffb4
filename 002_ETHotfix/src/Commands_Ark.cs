/*
 * Handles the ark shape commands. Each one validates with config lookups and container checks
 * before spending anything, then changes player state, refreshes derived attributes and queues
 * client messages through AddExtraMessage. Every error path returns a CommonError key before any
 * cost is taken. Three handlers take a Player; the artisan upgrade takes a Role and reaches the
 * player through role.Player.
 */
using System;
using ETModel;
namespace ETHotfix
{
    public class CMD_ARK_FETTERUPGRADE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 7550;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var fetterId = args.QueryInt("id");
            var level = player.Profile.GetShapeFetterLevel(fetterId); //等级形态羁绊等级
            var fetterLevel = ShapeFetterAttrConfigCategory.Instance.GetFetterLevel(player, fetterId);//符合条件的等级
            var nextConfig = ShapeFetterAttrConfigCategory.Instance.GetConfig(fetterId, level + 1);//下级的配置
            // When no config exists for level + 1 of this fetter, nothing changes and Data_Error
            // is returned.
            if (nextConfig == null) return ResponseUtil.CommonError("Data_Error");
            // Example: stored level 2, next config Star 5. A qualifying fetterLevel of 4 is
            // refused, while 5 sets the level to 3. The error key depends on whether the fetter is
            // still at level 0.
            if (fetterLevel < nextConfig.Star) return ResponseUtil.CommonError(level == 0 ? "ArkLab_Shape_NoActive" : "ArkLab_Shape_NoUpgrade");
            
            player.Profile.SetShapeFetterLevel(fetterId, level + 1);
            player.Role.CultivateData.RefreshShapeFetter();
            player.AddExtraMessage((int)ServerMessageType.RefreshAllAttr, 28L);
            return await ResponseUtil.SuccessTask();
        }
    }
    public class CMD_ARK_UNLOCKSHAPE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 7551;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var id = args.QueryInt("id");
            var ens = player.ShapeContainer.Get(id);
            // Already owning the shape returns success without spending any chips.
            if (ens != null) return ResponseUtil.Success;
            var shapeItemId = ShapesConfigCategory.Instance.GetShapeItem(id);
            var err = ItemHelper.CheckItem(shapeItemId);
            if (err != null) return ResponseUtil.CommonError(err);
            var pieceId = ItemHelper.GetPieceId(shapeItemId);
            var shapeConfig = ShapesConfigCategory.Instance.Get(id);
            if (shapeConfig == null) return ResponseUtil.CommonError("Data_Error");
            var composeNum = shapeConfig.GetComposeChip();
            // The chip count is checked first; only then are the chips spent and the shape added.
            if (!player.Role.CheckCost(pieceId, composeNum)) return ResponseUtil.CommonError("ArkLab_ShapeChip_NoEnough");
            player.CostItem(pieceId, composeNum, "形态解锁");
            player.ShapeContainer.AddShape(id);
            return await ResponseUtil.SuccessTask();
        }
    }
    public class CMD_ARK_UPGRADESTAR : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 7552;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            var id = args.QueryInt("id");
            var checkResult = player.ShapeContainer.CheckShapeStar(id);
            // Only a non-null CheckShapeStar result stops the upgrade. The lines below dereference
            // ens and shapeConfig and spend chips without further checks.
            if (checkResult != null) return ResponseUtil.CommonError(checkResult);
            var ens = player.ShapeContainer.Get(id);
            var shapeItemId = ShapesConfigCategory.Instance.GetShapeItem(id);
            var pieceId = ItemHelper.GetPieceId(shapeItemId);
            var shapeConfig = ShapesConfigCategory.Instance.Get(id);
            var starInfo = shapeConfig.GetStarConfig(ens.Star);
            var haveNum = player.GetItemNum(pieceId);//拥有的
            var costNum = shapeConfig.GetUpgradeStarChip(ens.Star);
            // The cost is read for the current star before AddStar raises it.
            player.CostItem(pieceId, costNum, "形态升星");
            ens.AddStar();
            // Logged after AddStar, so ens.Star - 1 is the star before the upgrade.
            DA.LogShape(player, ens, 4, ens.Star - 1);
            player.AddExtraMessage((int)ServerMessageType.UpShapeStar, id);
            player.Role.CultivateData.RefreshShapesAttr();
            player.AddExtraMessage((int)ServerMessageType.RefreshAllAttr, (int)ChangeAttrType.Combat);
            player.Role.AddRecord(RecordType.UpShapeStar, ens.Star, 1);
            player.Role.RefreshTaskProg(TimeType.ShapeStarNum);
            player.HornShapeStar(ens, shapeConfig.Quality);
            return await ResponseUtil.SuccessTask();
        }
    }
    public class CMD_ARK_ARTISANUPGRADE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 7553;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var err = role.Player.CheckArtisanUpgrade();
            if (err != null) return ResponseUtil.CommonError(err);
            // Costs come from the config of the next artisan level. The level rises only after all
            // three costs are taken.
            var config = ShapeFactoryConfigCategory.Instance.Get(role.Profile.ArtisanLevel + 1);
            role.UseDiamond(config.Diamond, "堡垒工匠升级");
            role.UseGold(config.Gold, "堡垒工匠升级");
            role.CostItem(ItemConstId.Exp, config.Exp, "堡垒工匠升级");
            // Raised before the attribute refresh and the gift push, so both see the new level.
            role.Profile.ArtisanLevel += 1;
            role.CultivateData.RefreshShapesAttr();
            role.AddExtraMessage((int)ServerMessageType.RefreshAllAttr, (int)ChangeAttrType.Combat);
            //推送新的礼包
            GiftPackComponentSystem.TryPush(SingleComponent<GiftPackComponent>.Instance, role, ConditionTriggerType.ArtisanLevel, role.Profile.ArtisanLevel);
            //开拓战力日志补充-堡垒工艺升级日志
            DA.LogArtisanUpgrade(role.Player);
            return await ResponseUtil.SuccessTask();
        }
    }
}
