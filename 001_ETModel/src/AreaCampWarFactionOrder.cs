/*
 * A single faction order with a numeric id taken from its index. The stored fields are the
 * faction, a time, the author's id, name and post, and the order text, each under a short key
 * through the base getters and setters. Nothing in the class validates or derives any of these
 * values.
 */
namespace ETModel {
    public class AreaCampWarFactionOrder : AGameplayEntity {

        public int Id { get; }

        public int FactionId {
            get => GetInt(Key.FactionId);
            set => SetInt(Key.FactionId, value);
        }

        public long Time {
            get => GetLong(Key.Time);
            set => SetLong(Key.Time, value);
        }

        public string AuthorId {
            get => GetString(Key.AuthorId);
            set => SetString(Key.AuthorId, value);
        }

        public string AuthorName {
            get => GetString(Key.AuthorName);
            set => SetString(Key.AuthorName, value);
        }

        public int AuthorPost {
            get => GetInt(Key.AuthorPost);
            set => SetInt(Key.AuthorPost, value);
        }

        public string Text {
            get => GetString(Key.Text);
            set => SetString(Key.Text, value);
        }

        public AreaCampWarFactionOrder(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty) {
            // The index must be an integer string or int.Parse throws.
            Id = int.Parse(index);
        }

        /// <summary>
        /// Stored field keys; values under a key that is changed are no longer read.
        /// </summary>
        private static class Key {
            public const string FactionId = "p1";
            public const string Time = "p2";
            public const string AuthorId = "p3";
            public const string AuthorName = "p4";
            public const string AuthorPost = "p5";
            public const string Text = "p6";
        }
    }
}
