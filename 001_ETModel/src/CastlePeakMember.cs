namespace ETModel
{
    /// <summary>
    /// A player on the peak: the region held and the score there.
    /// </summary>
    public class CastlePeakMember : AGameplayEntity
    {
        public string Guid => m_Index;
        public int Region { get => GetInt("p1"); set => SetInt("p1", value); }
        public int Score { get => GetInt("p2"); set => SetInt("p2", value); }

        public CastlePeakMember(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        /// <summary>
        /// The key of a member's place: region in the high 32 bits, score in the low ones.
        /// </summary>
        public static long BuildIndex(int region, int score)
        {
            return ((long) region << 32) | (uint) score;
        }
    }
}
