namespace ETHotfix
{
    /// <summary>
    /// ItemHelper's piece lookups on a class id itself (equip.ClassId.GetPieceId()).
    /// </summary>
    public static class ItemPieceExtension
    {
        public static int GetPieceId(this int classId)
        {
            return ItemHelper.GetPieceId(classId);
        }

        public static int GetPieceItemId(this int pieceId)
        {
            return ItemHelper.GetPieceItemId(pieceId);
        }
    }
}
