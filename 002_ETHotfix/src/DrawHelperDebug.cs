using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// unit_oper's draw checks: each runs the draw's quality rolls the given times on a fresh counter set (no role) and
    /// logs how many of each quality came out. A guess: no file shows what they printed; the pools they roll are
    /// PreDraw's for every type (the race and soul stone kinds are only named in the log).
    /// </summary>
    public static class DrawHelperDebug
    {
        public static void Debug_Draw(this DrawHelper self, int times, DrawType drawType, UnitRace race, bool isaccu)
        {
            self.Simulate($"{drawType}/{race}/accu={isaccu}", times, drawType);
        }

        public static void Debug_DrawNormal(this DrawHelper self, int times) => self.Simulate("normal", times, DrawType.Normal);

        public static void Debug_DrawScore(this DrawHelper self, int times) => self.Simulate("score", times, DrawType.Score);

        public static void Debug_DrawFriend(this DrawHelper self, int times) => self.Simulate("friend", times, DrawType.Friend);

        public static void Debug_RaceDrawAccu(this DrawHelper self, int times, UnitRace race) => self.Simulate($"raceaccu/{race}", times, DrawType.Race);

        public static void Debug_SoulStone(this DrawHelper self, int times, UnitRace race) => self.Simulate($"soulstone/{race}", times, DrawType.Race);

        public static void Debug_SpecialSoulStone(this DrawHelper self, int times, UnitRace race) => self.Simulate($"specialsoulstone/{race}", times, DrawType.Race);

        private static void Simulate(this DrawHelper self, string name, int times, DrawType drawType)
        {
            DrawParam param = new DrawParam { MaxQuality = 3 };
            int[] result = new int[1];
            ExDrawType[] exDrawTypes = new ExDrawType[1];
            SortedDictionary<int, int> counts = new SortedDictionary<int, int>();
            for (int i = 0; i < times; i++)
            {
                self.PreDraw(ref param, result, exDrawTypes, drawType, null);
                counts.TryGetValue(result[0], out int n);
                counts[result[0]] = n + 1;
            }
            Log.Info($"debug draw {name} x{times}: {string.Join(", ", counts)}");
        }
    }
}
