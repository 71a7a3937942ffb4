/*
 * Holds one story table row: a chapter and level number, three boolean flags and a story id
 * string, all loaded lazily. Each getter calls Initialize, which fills the six protected fields
 * from the row with QueryInt, QueryBoolean and QueryString before returning base.Initialize.
 */
using ETModel;

namespace ETHotfix
{
	public class StoryConfig : IConfig
	{
		
		protected int m_Chapter;
		
		protected int m_Level;
		
		protected bool m_IsBattleStart;
		
		protected bool m_IsBattleEnd;
		
		protected string m_StoryId;
		
		protected bool m_Disable;
		
 		public int Chapter
		  {
		      get
			  {
			  	  // The first read of any property loads all six values at once.
			  	  this.Initialize();
				  return m_Chapter;
			  }
			  protected set
			  {
			  	  this.m_Chapter = value;
			  }
		 }
 		public int Level
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Level;
			  }
			  protected set
			  {
			  	  this.m_Level = value;
			  }
		 }
 		public bool IsBattleStart
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_IsBattleStart;
			  }
			  protected set
			  {
			  	  this.m_IsBattleStart = value;
			  }
		 }
 		public bool IsBattleEnd
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_IsBattleEnd;
			  }
			  protected set
			  {
			  	  this.m_IsBattleEnd = value;
			  }
		 }
 		public string StoryId
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_StoryId;
			  }
			  protected set
			  {
			  	  this.m_StoryId = value;
			  }
		 }
 		public bool Disable
		  {
		      get
			  {
			  	  this.Initialize();
				  return m_Disable;
			  }
			  protected set
			  {
			  	  this.m_Disable = value;
			  }
		 }

		 public StoryConfig()
		 {
		 	// Unlike the theme rows, this row sets m_HasBonus to false, because it has no bonus
		 	// columns.
		 	this.m_HasBonus = false;
		 }

		/// <summary>
        /// 初始化
        /// </summary>
		public override bool Initialize()
		{
			// The guard ends the method with false once the row is flagged as loaded.
			if (m_Initialized)
			{
				return false;
			}
   			    this.Chapter = base.QueryInt("Chapter");
   			    this.Level = base.QueryInt("Level");
   			    // IsBattleStart, IsBattleEnd and Disable go through QueryBoolean. How a blank cell
   			    // converts is decided by that helper.
   			    this.IsBattleStart = base.QueryBoolean("IsBattleStart");
   			    this.IsBattleEnd = base.QueryBoolean("IsBattleEnd");
   			    this.StoryId = base.QueryString("StoryId");
   			    this.Disable = base.QueryBoolean("Disable");
   			return base.Initialize();
   		}

	}
}
