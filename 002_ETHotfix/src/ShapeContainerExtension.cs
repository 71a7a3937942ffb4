using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 形态: unlocking a role's shapes and raising their stars.
    /// </summary>
    public static class ShapeContainerExtension
    {
        public static void Awake(this ShapeContainer self)
        {
            // Nothing to set up: the shapes are read from the container as they are.
        }

        public static bool IsShapeUnlock(this ShapeContainer self, int shapeId)
        {
            return self.Get(shapeId) != null;
        }

        /// <summary>
        /// Unlocks the shape (kept under its id), or gives the one the role has.
        /// </summary>
        public static ShapeEns AddShape(this ShapeContainer self, int shapeId)
        {
            return self.Get(shapeId) ?? (ShapeEns)self.New(shapeId.ToString(), null);
        }

        /// <summary>
        /// Unlocks the shape of a shape item; null for an item that is no shape's.
        /// </summary>
        public static ShapeEns AddItemShape(this ShapeContainer self, int itemId)
        {
            int shapeId = ShapesConfigCategory.Instance.GetShape(itemId);
            return shapeId > 0 ? self.AddShape(shapeId) : null;
        }

        /// <summary>
        /// Null when the shape's star can rise now (unlocked, below its top star, its chips in the bag), else the
        /// error key.
        /// </summary>
        public static string CheckShapeStar(this ShapeContainer self, int shapeId)
        {
            ShapeEns ens = self.Get(shapeId);
            ShapesConfig config = ShapesConfigCategory.Instance.Get(shapeId);
            if (ens == null || config == null)
            {
                return "ArkLab_Shape_NoActive";
            }
            if (ens.Star >= config.GetMaxStar())
            {
                return "ArkLab_Shape_NoUpgrade";
            }
            int pieceId = ItemHelper.GetPieceId(ShapesConfigCategory.Instance.GetShapeItem(shapeId));
            if (self.Domain.Items.GetItemNum(pieceId) < config.GetUpgradeStarChip(ens.Star))
            {
                return "ArkLab_ShapeChip_NoEnough";
            }
            return null;
        }
    }
}
