using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 英雄评论: what the role has said of one hero (its comment, its score) and the roles whose comments on it
    /// the role liked; the comments themselves are kept by the data platform. The keys are guessed.
    /// </summary>
    public class HeroCommentEns : IRoleEntity
    {
        public int UnitId { get; private set; }

        public string Comment
        {
            get { return GetString("c", null); }
            set { SetString("c", value); }
        }

        public int Score
        {
            get { return GetInt("s", 0); }
            set { SetInt("s", value); }
        }

        public List<string> GoodGuids
        {
            get { return GetStringList("g"); }
            set { Set("g", value); }
        }

        public HeroCommentEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }

        protected override void OnCreated()
        {
            UnitId = int.Parse(Index);
        }
    }
}
