/*
 * Declares the push-notification text category and its row type. A row holds title and content
 * strings, an Hour flag, arrays of hours and days of the week, and OtherTime as an integer. All
 * six columns are read in one lazy Initialize pass.
 */
using System;
using ETModel;

namespace ETHotfix
{
	[ConfigAttribute((int)ETModel.ConfigType.Config)]
	public class PushNotificationTextConfigCategory: ACategory<PushNotificationTextConfig>
	{
		/// <summary>
		/// Null until EndInit runs, and a later instance overwrites it.
		/// </summary>
		public static PushNotificationTextConfigCategory Instance;
		public override System.Type ConfigType => typeof(PushNotificationTextConfig);
		public override string ConfigFile => "PushNotificationTextConfig";
		
		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class PushNotificationTextConfig: IConfig
	{
		protected string m_Title;
		public string Title
		{
			get
			{
				Initialize();
				return m_Title;
			}
			protected set
			{
				m_Title = value;
			}
		}
		protected string m_Content;
		public string Content
		{
			get
			{
				Initialize();
				return m_Content;
			}
			protected set
			{
				m_Content = value;
			}
		}
		/// <summary>整点</summary>
		protected bool m_Hour;
		/// <summary>整点</summary>
		public bool Hour
		{
			get
			{
				Initialize();
				return m_Hour;
			}
			protected set
			{
				m_Hour = value;
			}
		}
		/// <summary>Hours</summary>
		protected int[] m_Hours;
		/// <summary>Hours</summary>
		public int[] Hours
		{
			get
			{
				Initialize();
				return m_Hours;
			}
			protected set
			{
				m_Hours = value;
			}
		}
		/// <summary>星期</summary>
		protected int[] m_DaysOfWeek;
		/// <summary>星期</summary>
		public int[] DaysOfWeek
		{
			get
			{
				Initialize();
				return m_DaysOfWeek;
			}
			protected set
			{
				m_DaysOfWeek = value;
			}
		}
		/// <summary>少于一天的秒数</summary>
		protected int m_OtherTime;
		/// <summary>少于一天的秒数</summary>
		public int OtherTime
		{
			get
			{
				Initialize();
				return m_OtherTime;
			}
			protected set
			{
				m_OtherTime = value;
			}
		}
		public PushNotificationTextConfig(): base()
		{
			m_HasBonus = false;
		}

		
		public override bool Initialize()
		{
			if (m_Initialized) {
				return false;
			}
			
			Title = QueryString("Title");
			Content = QueryString("Content");
			// Hour is a boolean read separately from the Hours array.
			Hour = QueryBoolean("Hour");
			// Hours and DaysOfWeek come from QueryIntArrayS. Their getters return the stored
			// arrays, so callers that modify them change the shared row.
			Hours = QueryIntArrayS("Hours");
			DaysOfWeek = QueryIntArrayS("DaysOfWeek");
			OtherTime = QueryInt("OtherTime");
			return base.Initialize();
		}
	}
}
