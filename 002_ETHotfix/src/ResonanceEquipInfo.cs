using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// The resonance of one equip type: the lowest quality, level, star, awake and special level
    /// among the equips that take part, how many they are, and their owners and IIDs.
    /// </summary>
    public class ResonanceEquipInfo
    {
        public int Quality;
        public int Num;
        public int Level;
        public int Star;
        public int Awake;
        public int SLevel;
        public List<long> SourceUnits = new List<long>();
        public List<long> SourceEquips = new List<long>();

        public static ResonanceEquipInfo Craate(int quality, int num, int level, int star, int awake, int sLevel)
        {
            return new ResonanceEquipInfo { Quality = quality, Num = num, Level = level, Star = star, Awake = awake, SLevel = sLevel };
        }
    }
}
