namespace ETModel
{
    /// <summary>
    /// The attributes the battle names with nameof (their keys are the property names).
    /// </summary>
    public partial class Charater
    {
        public Fix64 Damage => Get(nameof(Damage));
        public Fix64 AtnPercent => Get(nameof(AtnPercent));
        public Fix64 IntPercent => Get(nameof(IntPercent));
        public Fix64 AtkSpeed => Get(nameof(AtkSpeed));
    }
}
