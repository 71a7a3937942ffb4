/*
 * Shape-chip draw rewards and weighted box picks. GiveShapeDrawBonus grants chips, announces each
 * exported reward and appends it to the caller's list. During the ReturnV10 activity with a valid
 * novice card, Red-or-better chips can be redirected toward the wished shape. The two TryBonus
 * methods grant guaranteed chips at fixed draw counts through it. The weight helpers zero out
 * entries in a box→weight dictionary before GetShapeDrawConfig makes a weighted pick.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        #region 碎片抽卡

        
        static void GiveShapeDrawBonus(this Role self, int item, int amount, List<DData> rewards, string logFrom)
        {
            // wishShape stays 0 unless the activity is open and the novice card is still valid
            // now.
            int wishShape = 0;
            var hornActivity = self.GetActivity(ActivityType.ReturnV10);
            if (hornActivity != null && hornActivity.IsOpening())
            {
                FeatureCardConfig config = FeatureCardConfigCategory.Instance.Get((int)FeatureCardType.NoviceCard);
                if (self.IsInFeatureCard(config.DeadLine, DateMgr.Game.Now))
                {
                    wishShape = self.Profile.WishShape;
                }
            }
            
            Quality quality = ItemConfigCategory.Instance.GetItemQuality(item);
            // With a wish and Red-or-better quality, a chip of the same quality is picked at
            // random. The wished chip has weight 9 and every other chip weight 1, so with 4 chips
            // the wished one has a 9/12 chance.
            if (wishShape > 0 && quality.IsGreaterOrEqual(Quality.Red))
            {
                ShapesConfig cfg = ShapesConfigCategory.Instance.Get(wishShape);
                int chip = ItemHelper.GetPieceId(cfg.Item);
                
                var list = ItemConfigCategory.Instance.GetShapeChipList(quality);
                var newShape = RandomX.I.Select(list, (v, w) => { return v == chip ? 9 : 1; });
                self.GiveBonus(newShape, amount, logFrom);
            }
            else
            {
                self.GiveBonus(item, amount, logFrom);
            }

            // Each exported reward entry sends a shape-draw horn with its ID and the amount.
            var giveReward = self.Rewards.Export();
            foreach (var itr in giveReward)
            {
                var shape = (itr.Value as DData).QueryInt("ID");
                PlayerExtension.HornShapeDraw(self.Player, shape, amount);
            }
            rewards.Add(giveReward);
        }

        static bool TryBonusMinShape(this Role self, int curCount, List<DData> rewards, string logFrom)
        {
            // Triggers at 40 or above and grants the compose amount of chips for a random SSR
            // shape.
            if (curCount > 0 && curCount>=40)
            {
                var items = ShapesConfigCategory.Instance.GetShapesByQuality((int)Quality.Ssr);
                int amount = ShapeChipConfigCategory.Instance.Get((int)Quality.Ssr).GetComposeNum();
                int item = ItemHelper.GetPieceId(items[RandomX.I.Next(items.Count)]);
                GiveShapeDrawBonus(self, item, amount, rewards, logFrom);
                return true;
            }

            return false;
        }

        static bool TryBonusMin2Shape(this Role self, int totleCount, List<DData> rewards, string logFrom)
        {
            // Triggers only at exactly 50, and only while no ShapeDrawMin record exists. It grants
            // SR compose-amount chips of a configured item.
            if (totleCount > 0 && totleCount==50)
            {
                if (self.HasRecord((int) RecordType.ShapeDrawMin))
                {
                    return false;
                }
                int item = CommonConfig.ShapeMinDrawItems2[RandomX.I.Next(CommonConfig.ShapeMinDrawItems2.Length)];

                int amount = ShapeChipConfigCategory.Instance.Get((int)Quality.Sr).GetComposeNum();
                int pieceId = ItemHelper.GetPieceId(item);
                GiveShapeDrawBonus(self, pieceId, amount, rewards, logFrom);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Red quality always counts as higher; otherwise the amount must be a full shape for its
        /// quality.
        /// </summary>
        static bool CheckHigherShapeReward(int item, int amount)
        {
            var quality = ItemConfigCategory.Instance.GetItemQuality(item);
            if (quality == Quality.Red)
            {
                return true;
            }
            return ShapeChipConfigCategory.CheckFullShape(amount, quality);
        }

        #endregion

        #region 卡池权重

        /// <summary>
        /// Sets the weight to 0 for unit items and for Gold-quality items.
        /// </summary>
        private static void ClearShapeDrawWeight(Dictionary<BoxConfig, int> dict)
        {
            foreach (var itr in dict)
            {
                if (ItemConfigCategory.Instance.GetItemType(itr.Key.ClassId) == ItemType.Unit ||
                    ItemConfigCategory.Instance.GetItemQuality(itr.Key.ClassId) == Quality.Gold)
                {
                    dict[itr.Key] = 0;
                }
            }
        }

        /// <summary>
        /// Sets the weight to 0 for entries of the given quality whose amount is a full shape.
        /// </summary>
        private static void ClearShapeDrawWeightByQuality(Dictionary<BoxConfig, int> dict, Quality quality)
        {
            foreach (var itr in dict)
            {
                if (ShapeChipConfigCategory.CheckFullShape(itr.Key.Amount, quality) &&
                    ItemConfigCategory.Instance.GetItemQuality(itr.Key.ClassId) == quality)
                {
                    dict[itr.Key] = 0;
                }
            }
        }

        private static ValueTuple<int, int> GetShapeDrawConfig(BoxGroupConfig cfg)
        {
            // A pooled dictionary is filled with each box and its configured weight.
            var dict = Pools.GetDict<BoxConfig, int>();
            var list = cfg.GetItems();
            foreach (var box in list)
            {
                dict.Add(box, box.Weight);
            }

            return GetShapeDrawConfig(dict);
        }
        
        private static ValueTuple<int, int> GetShapeDrawConfig(Dictionary<BoxConfig, int> weights)
        {
            // When the weighted pick returns null, the result is (0, 0).
            var box = RandomX.I.Select(weights);
            if (box == null)
            {
                Pools.Release(weights);
                return new ValueTuple<int, int>(0, 0);
            }

            return new ValueTuple<int, int>(box.ClassId, box.Amount);
        }
        #endregion
    }
}
