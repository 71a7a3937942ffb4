/*
 * Tip states take implicit values 0, 1, 2 by order, so reordering changes them.
 */
namespace ETHotfix
{
    public enum CollectionTipState
    {
        None,
        Open,
        Anim
    }
}
