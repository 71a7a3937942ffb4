/*
 * Holds battle log data in three forms. BattleLogData is a domain with one container stored under
 * "p1". BattleLogDataEntity keeps a log, extra data and a time under the literal keys "log",
 * "Other" and "time". BattleLogRecord is a MongoDB document with an Id, a time, a creation time
 * and the two payloads as raw bytes.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
	public class BattleLogData : DistGameplayDomain
	{
		public BattleLogDataContainer Container;
		
		protected override string[] DataKeys => SaveKey.All;
		
		public BattleLogData() : base("BattleLogData") { }

		protected override void Import(DData data)
		{
			// No cache is built after import; the container is only registered.
			Container = AddDContainer<BattleLogDataContainer>(new BattleLogDataContainer(this, data));
		}
		
		public class SaveKey
		{
			public const string Container = "p1"; //战报容器
			public static readonly string[] All = { Container };
		}
	}
	
	public class BattleLogDataEntity : AGameplayEntity
	{
		public DData Log						{ get => GetData("log");		set => SetData("log", value);        }		//战报数据.
		public DData Other						{ get => GetData("Other");		set => SetData("Other", value);        }		//战报数据.
		public int     Time						{ get => GetInt("time");		set => SetInt("time", value);        }		//战报数据.
		
		public BattleLogDataEntity(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty) { }
	}
	
	/// <summary>
	/// Fields stored in a document but not declared here are skipped when it is read.
	/// </summary>
	[BsonIgnoreExtraElementsAttribute]
	public class BattleLogRecord
	{
		/// <summary>
		/// BsonId maps this property to the document's _id.
		/// </summary>
		[BsonIdAttribute]
		public  string  Id			{ get; set; }
	    public  int     Time        { get; set; } 
		public  DateTime CreateAt	{ get; set; }     // TTL 
		public  byte[]	Log			{ get; set; }
		public  byte[]	Other		{ get; set; }
	}
}
