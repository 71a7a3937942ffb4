/*
 * Stores one camp-war faction under a numeric id. The record holds the leader, deputies, honor,
 * war-god player, focus cities, leader candidates with their vote counts, announcement text and
 * time, and an auction total. Every field is read and written by short key through the base
 * getters and setters. FocusCities is the only field with normalizing logic: reads never return
 * null, and empty writes store null.
 */
using System;
using System.Collections.Generic;

namespace ETModel {
    public class AreaCampWarFaction : AGameplayEntity {

        public int Id { get; }

        //阵营首领
        public string Leader {
            get => GetString(Key.Leader);
            set => SetString(Key.Leader, value);
        }

        /// <summary>
        /// Stored as a string array.
        /// </summary>
        public string[] Deputies {
            get => GetStringArray(Key.Deputies);
            set => Set(Key.Deputies, value);
        }

        //阵营总荣誉
        public int Honor {
            get => GetInt(Key.Honor);
            set => SetInt(Key.Honor, value);
        }

        //阵营权力的战神
        public string WarGod {
            get => GetString(Key.WarGod);
            set => SetString(Key.WarGod, value);
        }

        /// <summary>
        /// A missing value reads as an empty array. Null or empty input stores null instead of an
        /// empty array, so both read back the same way.
        /// </summary>
        public int[] FocusCities {
            get => GetIntArray(Key.FocusCities) ?? Array.Empty<int>();
            set => Set(Key.FocusCities, value == null || value.Length == 0 ? null : value);
        }

        //首领候选人 guid
        public List<string> Candidates {
            get => GetStringList(Key.Candidates);
            set => Set(Key.Candidates, value);
        }

        //首领候选人的票数
        public List<int> CandidateVotes {
            get => GetIntList(Key.CandidateVotes);
            set => Set(Key.CandidateVotes, value);
        }

        //阵营公告
        public string Announcement {
            get => GetString(Key.Announcement);
            set => SetString(Key.Announcement, value);
        }

        //公告最后修改时间
        public long AnnouncementUpdateTime {
            get => GetLong(Key.AnnouncementUpdateTime);
            set => SetLong(Key.AnnouncementUpdateTime, value);
        }

        /// <summary>
        /// A long, so large running totals do not wrap as an int would.
        /// </summary>
        public long AuctionTotalAmount {
            get => GetLong(Key.AuctionTotalAmount);
            set => SetLong(Key.AuctionTotalAmount, value);
        }

        /// <summary>
        /// The index must be an integer string.
        /// </summary>
        public AreaCampWarFaction(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty) {
            Id = System.Int32.Parse(index);
        }

        private static class Key {
            public const string Leader = "p1";
            public const string Deputies = "p2";
            public const string Honor = "p3";
            public const string WarGod = "p4";
            public const string FocusCities = "p5";
            public const string Candidates = "p6";
            public const string CandidateVotes = "p7";
            public const string Announcement = "p8";
            public const string AnnouncementUpdateTime = "p9";
            public const string AuctionTotalAmount = "p10";
        }
    }
}
