using System;

namespace ETModel
{
    /// <summary>
    /// The field groups a CampWarMemberSelfPatchData carries, in their wire order.
    /// </summary>
    [Flags]
    public enum CampWarMemberSelfPatchField
    {
        None = 0,
        Position = 1,
        AttackToken = 2,
        MoveToken = 4,
    }
}
