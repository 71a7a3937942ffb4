/*
 * Holds one row of the theme question pool: a group, an index within that group, the question
 * text, the answer and four option strings. Every getter calls Initialize first, so the first read
 * of any property loads all eight columns from the row. GetOption maps a number from 1 to 4 onto
 * one of the four options.
 */
using ETModel;

namespace ETHotfix
{
	public class ThemeQuestionPoolConfig: IConfig
	{
	    public string GetOption(int index)
        {
            // Index 1 to 4 selects Option_1 to Option_4. Zero, a negative number or anything above
            // 4 yields an empty string instead of throwing.
            switch (index)
            {
                case 1: return Option_1;
                case 2: return Option_2;
                case 3: return Option_3;
                case 4: return Option_4;
                default: return string.Empty;
            }
        }
        
		protected int m_Group;
		public int Group
		{
			get
			{
				Initialize();
				return this.m_Group;
			}
			protected set
			{
			    m_Group = value;
			}
		}
		
		protected int m_Index;
		public int Index
		{
			get
			{
				Initialize();
				return this.m_Index;
			}
			protected set
			{
			    m_Index = value;
			}
		}
		
		protected string m_Question;
		public string Question
		{
			get
			{
				Initialize();
				return this.m_Question;
			}
			protected set
			{
			    m_Question = value;
			}
		}
		
		protected int m_Answer;
		public int Answer
		{
			get
			{
				Initialize();
				return this.m_Answer;
			}
			protected set
			{
			    m_Answer = value;
			}
		}
		
		protected string m_Option_1;
		public string Option_1
		{
			get
			{
				Initialize();
				return this.m_Option_1;
			}
			protected set
			{
			    m_Option_1 = value;
			}
		}
		
		protected string m_Option_2;
		public string Option_2
		{
			get
			{
				Initialize();
				return this.m_Option_2;
			}
			protected set
			{
			    m_Option_2 = value;
			}
		}
		
		protected string m_Option_3;
		public string Option_3
		{
			get
			{
				Initialize();
				return this.m_Option_3;
			}
			protected set
			{
			    m_Option_3 = value;
			}
		}
		
		protected string m_Option_4;
		public string Option_4
		{
			get
			{
				Initialize();
				return this.m_Option_4;
			}
			protected set
			{
			    m_Option_4 = value;
			}
		}
		
		public ThemeQuestionPoolConfig()
		{
		    m_HasBonus = false;
		}

		/// <summary>
		/// A row that is already initialized returns false without querying again. Otherwise the
		/// columns are read in turn and base.Initialize decides the result.
		/// </summary>
		public override bool Initialize()
		{
			if(m_Initialized)
			{
				return false;
			}

			Group = QueryInt("Group");
			Index = QueryInt("Index");
			Question = QueryString("Question");
			Answer = QueryInt("Answer");
			Option_1 = QueryString("Option_1");
			Option_2 = QueryString("Option_2");
			Option_3 = QueryString("Option_3");
			Option_4 = QueryString("Option_4");

			return base.Initialize();
		}
	}
}
