using System;

namespace ETHotfix
{
    /// <summary>
    /// What a moving magic does to the units it passes (NPMoveMagic): how long and how fast it
    /// moves (with a fixed direction or not, coming back or not, and how long it stays), the check
    /// box it sweeps and how often, the damage, knock-back and buffs on the way out and (Back...) on the way back,
    /// and its effects.
    /// </summary>
    [Serializable]
    public class MoveData
    {
        public float Area;
        public float LastTime;
        public float Speed;
        public float Acceleration;
        public bool IsFixDir;
        public bool IsBack;
        public float StayTime;
        public float CheckInteval;
        public float CheckHeight;
        public float CheckWeight;
        public float DamagePercent;
        public float BackDamagePercent;
        public float HitBack;
        public SingleBuffDataList BuffList = new SingleBuffDataList();
        public SingleBuffDataList BackBuffList = new SingleBuffDataList();
        public string Effect;
        public string HitEffect;
        public StringList Skins = new StringList();
    }
}
