/*
 * Holds one reward mail definition: gift id, disabled flag, name, title, content and three bonus
 * id and count pairs, each read from the raw config row. Every property getter calls Initialize
 * first, so the fields are loaded lazily on first access and later calls return early. BuildBonus
 * turns the base bonus list into attachment data, and Send posts a personal mail with the title,
 * content and that attachment to a player guid, tagged with GiftId.
 */
using ETModel;

namespace ETHotfix
{
    public class EmallRewardConfig : IConfig
    {
        /// <summary>
        /// Only assigned in BuildBonus and left null when the bonus list is empty, so Send then
        /// attaches nothing.
        /// </summary>
        protected DData[] Attach;

        protected override void BuildBonus()
        {
            base.BuildBonus();
            if(m_BonusList.Count > 0)
            {
                Attach = BonusInfo.Export(m_BonusList);
            }
        }

        public void Send(string guid)
        {
            // Title, Content and GiftId are read through their getters, so the config is
            // initialized before the mail is built even if nothing touched it earlier.
            MailComponentSystem.Post(Mail.Personal.Create(Title, Content).SetAttach(Attach, GiftId), guid);
        }

        protected string m_GiftId;
        public string GiftId
        {
            get
            {
                // The setters write the backing fields directly, so Initialize can assign through
                // the properties without calling itself again.
                Initialize();
                return m_GiftId;
            }
            protected set { m_GiftId = value; }
        }

        protected bool m_Disable;
        public bool Disable
        {
            get
            {
                Initialize();
                return m_Disable;
            }
            protected set { m_Disable = value; }
        }

        protected string m_Name;
        public string Name
        {
            get
            {
                Initialize();
                return m_Name;
            }
            protected set { m_Name = value; }
        }

        protected string m_Title;

        public string Title
        {
            get
            {
                Initialize();
                return m_Title;
            }
            protected set { m_Title = value; }
        }

        protected string m_Content;

        public string Content
        {
            get
            {
                Initialize();
                return m_Content;
            }
            protected set { m_Content = value; }
        }

        protected int m_BonusId1;
        public int BonusId1
        {
            get
            {
                Initialize();
                return m_BonusId1;
            }
            protected set { m_BonusId1 = value; }
        }

        protected int m_BonusNum1;
        public int BonusNum1
        {
            get
            {
                Initialize();
                return m_BonusNum1;
            }
            protected set { m_BonusNum1 = value; }
        }

        protected int m_BonusId2;
        public int BonusId2
        {
            get
            {
                Initialize();
                return m_BonusId2;
            }
            protected set { m_BonusId2 = value; }
        }

        protected int m_BonusNum2;
        public int BonusNum2
        {
            get
            {
                Initialize();
                return m_BonusNum2;
            }
            protected set { m_BonusNum2 = value; }
        }

        protected int m_BonusId3;
        public int BonusId3
        {
            get
            {
                Initialize();
                return m_BonusId3;
            }
            protected set { m_BonusId3 = value; }
        }

        protected int m_BonusNum3;
        public int BonusNum3
        {
            get
            {
                Initialize();
                return m_BonusNum3;
            }
            protected set { m_BonusNum3 = value; }
        }

        public EmallRewardConfig()
        {
            // m_HasBonus is a base-class flag set in the constructor so it is already true before
            // Initialize or BuildBonus can run.
            m_HasBonus = true;
        }

        public override bool Initialize()
        {
            // Repeat calls return false once m_Initialized is true; otherwise every field is
            // copied from the row before the result of base.Initialize() is returned.
            if (m_Initialized) return false;

            GiftId = QueryString("GiftId");
            Disable = QueryBoolean("Disable");
            Name = QueryString("Name");
            Title = QueryString("Title");
            Content = QueryString("Content");
            BonusId1 = QueryInt("BonusId1");
            BonusNum1 = QueryInt("BonusNum1");
            BonusId2 = QueryInt("BonusId2");
            BonusNum2 = QueryInt("BonusNum2");
            BonusId3 = QueryInt("BonusId3");
            BonusNum3 = QueryInt("BonusNum3");
            return base.Initialize();
        }
    }
}
