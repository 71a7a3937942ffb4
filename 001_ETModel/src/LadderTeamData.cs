using System;

namespace ETModel
{
    /// <summary>
    /// 竞技场队伍: one player's ladder entry on this dist, its score and when it was reached, and
    /// its team power. Changes mark it dirty until it is next exported for saving.
    /// </summary>
    public class LadderTeamData
    {
        public long ActorId { get; private set; }

        public string Guid => RadixHelper.UID(this.ActorId);

        public int Score { get; private set; }

        /// <summary>
        /// When the score was set; of two equal scores the earlier one ranks first.
        /// </summary>
        public long ScoreTime { get; private set; }

        public long Power { get; private set; }

        public long DefPower { get; private set; }

        public bool IsDirty { get; private set; }

        /// <summary>
        /// Higher score first, then the earlier score time.
        /// </summary>
        public static readonly Comparison<LadderTeamData> Comparer = (a, b) =>
        {
            int c = b.Score.CompareTo(a.Score);
            return c != 0 ? c : a.ScoreTime.CompareTo(b.ScoreTime);
        };

        public static LadderTeamData Create(long actorId, int score, long power, long defPower, long time)
        {
            return new LadderTeamData { ActorId = actorId, Score = score, Power = power, DefPower = defPower, ScoreTime = time, IsDirty = true };
        }

        // The saved keys are guessed: nothing else reads them.
        public static LadderTeamData Restore(DData data)
        {
            return new LadderTeamData
            {
                ActorId = data.QueryLong("actorId"),
                Score = data.QueryInt("score"),
                ScoreTime = data.QueryLong("time"),
                Power = data.QueryLong("power"),
                DefPower = data.QueryLong("defPower"),
            };
        }

        /// <summary>
        /// The entry for saving; it counts as clean afterwards.
        /// </summary>
        public DData Export()
        {
            this.IsDirty = false;
            DData data = new DData();
            data.Set("actorId", this.ActorId);
            data.Set("score", this.Score);
            data.Set("time", this.ScoreTime);
            data.Set("power", this.Power);
            data.Set("defPower", this.DefPower);
            return data;
        }

        public void SetScore(int score, long time)
        {
            this.Score = score;
            this.ScoreTime = time;
            this.IsDirty = true;
        }

        public void UpdatePower(long power)
        {
            if (this.Power == power)
            {
                return;
            }
            this.Power = power;
            this.IsDirty = true;
        }
    }
}
