using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 秘境: the role's secret maps: the chapter it is in and its position there (x * 10000 + y, as
    /// SecretMapLvInfo packs it), each chapter's data under the chapter number (its "Map",
    /// "FinishValue", buff and hero lists and counters), the archives taken, and which chapters were
    /// unlocked. The field keys are guessed.
    /// </summary>
    public class SecretMapInfo : IRoleObject
    {
        private static readonly BitFlagValue s_UnlockChapterFlags = new BitFlagValue("0a", 1);

        public override string DataKey => RedisConst.KEY_USER_SECRETMAP;

        public SecretMapInfo(DDomain domain, DData db) : base(domain, db, true, true) { }

        /// <summary>
        /// The chapter the role is in (0 for none).
        /// </summary>
        public int Chapter
        {
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        /// <summary>
        /// The role's node on the map (x * 10000 + y).
        /// </summary>
        public int Pos
        {
            get { return GetInt("p2", 0); }
            set { SetInt("p2", value); }
        }

        public Vector2Int Coordinate => new Vector2Int(this.Pos / 10000, this.Pos % 10000);

        /// <summary>
        /// Each chapter's data under its number as text. Assigning it again marks a change inside it.
        /// </summary>
        public DData Datas
        {
            get { return GetData("p3"); }
            set { SetData("p3", value); }
        }

        /// <summary>
        /// The archives taken, under their ids as text.
        /// </summary>
        public DData Archieves
        {
            get { return GetData("p4"); }
            set { SetData("p4", value); }
        }

        /// <summary>
        /// Every chapter open (GM).
        /// </summary>
        public bool UnlockAll
        {
            get { return GetBoolean("p5", false); }
            set { SetBoolean("p5", value); }
        }

        /// <summary>
        /// A chapter's data; an empty bag, not kept, when the chapter has none.
        /// </summary>
        public DData GetChapter(int chapter)
        {
            return this.Datas?.QueryData(chapter.ToString()) ?? new DData();
        }

        /// <summary>
        /// The data of the chapter the role is in.
        /// </summary>
        public DData ChapterData => this.GetChapter(this.Chapter);

        /// <summary>
        /// The progress (up to about 100) of the chapter the role is in.
        /// </summary>
        public int FinishValue => this.ChapterData.QueryInt("FinishValue", 0);

        /// <summary>
        /// The map the role is in, in its chapter.
        /// </summary>
        public int Map => this.ChapterData.QueryInt("Map", 0);

        public bool CheckUnlockChapterFlag(int chapter)
        {
            return s_UnlockChapterFlags.Check(this, chapter);
        }

        public void SetUnlockChapterFlag(int chapter)
        {
            s_UnlockChapterFlags.Set(this, chapter);
        }
    }
}
