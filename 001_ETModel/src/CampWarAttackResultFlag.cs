using System;

namespace ETModel
{
    /// <summary>
    /// The bits of an attack result: its outcome and what happened to the city.
    /// </summary>
    [Flags]
    public enum CampWarAttackResultFlag
    {
        None = 0,
        Win = 1,
        Lose = 2,
        NeutralCity = 4,
        CityOccupied = 8,
    }
}
