/*
 * One faction news entry: a numeric id taken from its index, the faction it belongs to, a time, a
 * message type, and the acting and target player guids, all stored under short keys.
 * AreaCampWarFactionNewsContainer groups entries by FactionId and orders them by Id.
 */
using System;

namespace ETModel {
    public class AreaCampWarFactionNews : AGameplayEntity {

        public int Id { get; }

        //阵营 ID
        public int FactionId {
            get => GetInt(Key.FactionId);
            set => SetInt(Key.FactionId, value);
        }

        public long Time {
            get => GetLong(Key.Time);
            set => SetLong(Key.Time, value);
        }

        //消息类型
        public int Type {
            get => GetInt(Key.Type);
            set => SetInt(Key.Type, value);
        }

        //动作玩家 guid
        public string ActorId {
            get => GetString(Key.ActorId);
            set => SetString(Key.ActorId, value);
        }

        //目标玩家 guid
        public string TargetId {
            get => GetString(Key.TargetId);
            set => SetString(Key.TargetId, value);
        }

        public AreaCampWarFactionNews(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty) {
            // A non-integer index makes Int32.Parse throw.
            Id = Int32.Parse(index);
        }

        /// <summary>
        /// AreaCampWarFactionNewsContainer.NewNews writes these same key strings literally, so both
        /// must change together.
        /// </summary>
        private static class Key {
            public const string FactionId = "p1";
            public const string Time = "p2";
            public const string Type = "p3";
            public const string ActorId = "p4";
            public const string TargetId = "p5";
        }
    }
}
