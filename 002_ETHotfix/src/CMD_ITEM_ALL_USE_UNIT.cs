/*
 * Uses batch-usable unit items, hero pieces and soul stones until the hero bag is full. It fails
 * up front only if the bag is already full. Afterwards it walks every item id of the role, sizes
 * each use to fit the free hero slots and calls player.UseItem. If the bag fills mid-walk, the
 * request ends with the empty success response. The first UseItem error is returned, and earlier
 * uses are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_ITEM_ALL_USE_UNIT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.ItemAllUseUnit;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            DData response = new DData();
            //背包检验
            var heroBagLimit = player.GetHeroBagLimit();

            if (player.UnitContainer.GetHerosCount() >= heroBagLimit)
            {
                return ResponseUtil.CommonError(CommonTipsDesc.Unit_HeroBagFull);
            }

            //道具
            List<int> itemIds = player.Role.Items.ID2Entity.Keys.ToList();
            for (int i = 0; i < itemIds.Count; i++)
            {
                var config = ItemConfigCategory.Instance.Get(itemIds[i]);//检验是否为碎片和灵魂石
                if (!config.ItemType.Is(ItemType.BatchUseUnit))
                    continue;
                //剩余可使用背包数
                var restUnitBag = heroBagLimit - player.UnitContainer.GetHerosCount();
                // Free slots are recomputed for each item because each use adds heroes. At zero,
                // the remaining items are left unused and success is returned.
                if (restUnitBag == 0)
                {
                    return response;
                }

                var num = player.Role.GetItemNum(itemIds[i]);
                if (num <= 0)
                    continue;

                //检验碎片是否满足要求
                if (config.ItemType.Is(ItemType.Pieces))
                {
                    ChipType chipType = (ChipType)config.ChildType;//子类碎片类型，当前只有英雄碎片可使用
                    //只有英雄碎片可合成
                    if (chipType != ChipType.Hero)
                        continue;
                    //碎片品质是否合法
                    if (config.Quality < 0 || config.Quality >= CommonConfig.Card2Piece.Length)
                        continue;

                    // pieceNum is the number of pieces needed per hero at this quality; a stock
                    // below it skips the item.
                    var pieceNum = SingleComponent<ItemHelper>.Instance.GetUnitPieceNum(config.Quality);
                    if (pieceNum <= 0)//碎片数 不合法
                        continue;
                    if (num < pieceNum)//碎片不能
                        continue;
                    // num becomes the number of heroes to make, capped by free slots: 25 pieces at
                    // 10 per hero with 1 slot gives min(2, 1) = 1.
                    num = Math.Min(num / pieceNum, restUnitBag);
                }
                else if (config.ItemType.Is(ItemType.SoulStone))
                {
                    if (config.Quality < 0 || config.Quality >= CommonConfig.SoulStoneCount.Length)
                        continue;
                    //获取对应品阶的灵魂石的数量
                    var soulStoneCount = CommonConfig.SoulStoneCount[config.Quality];
                    if (soulStoneCount <= 0)
                        continue;

                    // Rounds down to a whole multiple of the per-hero stone count: 23 stones at 10
                    // each gives 20.
                    num = num / soulStoneCount * soulStoneCount;
                    if (num < soulStoneCount)
                        continue;
                    // Then caps the stones at free slots times the per-hero count: 2 slots keep
                    // 20, and 1 slot lowers it to 10.
                    num = Math.Min(num, restUnitBag * soulStoneCount);
                }

                DData error = player.UseItem(itemIds[i], num);
                if (error != null)
                {
                    return error;
                }
            }
            return response;
        }
    }
}
