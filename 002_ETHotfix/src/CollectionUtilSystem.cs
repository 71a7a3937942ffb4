/*
 * Gives ints and Quality values comparison extension methods, and gives UnitRace an equality
 * extension. Each one forwards to the CollectionUtil singleton instead of comparing directly, so
 * the ordering and equality rules are whatever CollectionUtil defines. The awake system passes the
 * framework's Awake call for CollectionUtil on to the component's own Awake.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class CollectionUtilAwakeSystem : AwakeSystem<CollectionUtil>
    {
        public override void Awake(CollectionUtil self)
        {
            self.Awake();
        }
    }

    public static class QualityExtension
    {
        #region Quality
        /// <summary>
        /// Operands are passed in order, lhs first, so swapping them asks
        /// CollectionUtil.GetQualityDelta the reverse question.
        /// </summary>
        public static int GetQualityDelta(this int lhs, int rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.GetQualityDelta(lhs, rhs);
        }

        /// <summary>
        /// Quality values are cast to their underlying int, so these overloads answer the same as
        /// the int forms for the same numeric values.
        /// </summary>
        public static int GetDelta(this Quality lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.GetQualityDelta((int)lhs, (int)rhs);
        }

        public static bool IsQualityGreater(this int lhs, int rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualityGreater(lhs, rhs);
        }

        /// <summary>
        /// Mixed overloads let an int quality be compared against a Quality constant without a cast
        /// at the call site; only rhs is converted.
        /// </summary>
        public static bool IsQualityGreater(this int lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualityGreater(lhs, (int)rhs);
        }

        public static bool IsGreater(this Quality lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualityGreater((int)lhs, (int)rhs);
        }

        public static bool IsQualityGreaterOrEqual(this int lhs, int rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualityGreaterOrEqual(lhs, rhs);
        }

        public static bool IsQualityGreaterOrEqual(this int lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualityGreaterOrEqual(lhs, (int)rhs);
        }

        public static bool IsGreaterOrEqual(this Quality lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualityGreaterOrEqual((int)lhs, (int)rhs);
        }

        /// <summary>
        /// The smaller comparisons call their own CollectionUtil methods instead of negating the
        /// greater results.
        /// </summary>
        public static bool IsQualitySmaller(this int lhs, int rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualitySmaller(lhs, rhs);
        }

        public static bool IsQualitySmaller(this int lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualitySmaller(lhs, (int)rhs);
        }

        public static bool IsSmaller(this Quality lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualitySmaller((int)lhs, (int)rhs);
        }

        public static bool IsQualitySmallerOrEqual(this int lhs, int rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualitySmallerOrEqual(lhs, rhs);
        }

        public static bool IsQualitySmallerOrEqual(this int lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualitySmallerOrEqual(lhs, (int)rhs);
        }

        public static bool IsSmallerOrEqual(this Quality lhs, Quality rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsQualitySmallerOrEqual((int)lhs, (int)rhs);
        }
        #endregion
    }

    public static class UnitRaceExtension
    {
        /// <summary>
        /// Compares through CollectionUtil.IsUnitRaceEqual rather than the enum's == operator.
        /// </summary>
        public static bool IsUnitRaceEqual(this UnitRace lhs, UnitRace rhs)
        {
            return SingleComponent<CollectionUtil>.Instance.IsUnitRaceEqual(lhs, rhs);
        }
    }
}
