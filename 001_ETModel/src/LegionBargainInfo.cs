/*
 * Maps a legion's bargain record, stored under key "bargain", onto typed properties backed by
 * slots p1 to p3.
 */
namespace ETModel;

public class LegionBargainInfo : ILegionObject
{
    public override string DataKey => "bargain";

    public LegionBargainInfo(DDomain domain, DData db) : base(domain, db)
    {
    }

    public int GiftId
    {
        get { return GetInt("p1", 0); }
        set { SetInt("p1", value); }
    }

    /// <summary>
    /// Slot p2 holds a nested DData rather than a number.
    /// </summary>
    public DData BargainData
    {
        get { return GetData("p2"); }
        set { SetData("p2", value); }
    }

    public int BuyCost
    {
        get { return GetInt("p3", 0); }
        set { SetInt("p3", value); }
    }
}
