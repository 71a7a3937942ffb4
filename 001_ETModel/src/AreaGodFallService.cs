/*
 * Play service holding AreaGodFall data, a ChainTimer and a Scanner, plus a plain record of one
 * battle: each side's id, name and power, and a win flag.
 */
namespace ETModel
{
    public class AreaGodFallService : IPlayService
    {
        public int Id { get; init; }

        public AreaGodFall Data;
        public ChainTimer Timer;
        public Scanner Scanner;
    }

    public class AreaGodFallBattle
    {
        public string Attacker;
        public string AtkName;
        public long AtkPower;
        public string Defender;
        public string DefName;
        public long DefPower;
        public bool IsWin;
    }
}
