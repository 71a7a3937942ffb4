/*
 * Typed properties over the base object's keyed get and set helpers, with each property bound to
 * its own short key.
 */
using System.Security.Cryptography;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;

namespace ETModel
{
	public class ZoneMiscProfile : AServerObject
	{
		/// <summary>
		/// Overrides the base DataKey with a value distinct from the p1 to p5 property keys.
		/// </summary>
		public override string DataKey => "p6";
		public int DataVersion
		{
			get => GetInt("p1");
			set => SetInt("p1", value);
		}
		public long DrawLuckBalanceTime
		{
			get => GetLong("p2");
			set => SetLong("p2", value);
		}
		public int DailyBossRecordDay
		{
			get => GetInt("p3");
			set => SetInt("p3", value);
		}
		public int DailyBossStep
		{
			get => GetInt("p4");
			set => SetInt("p4", value);
		}
		public long DailyBossVersion
		{
			get => GetLong("p5");
			set => SetLong("p5", value);
		}

		/// <summary>
		/// Adds no setup beyond the base constructor.
		/// </summary>
		public ZoneMiscProfile(DDomain domain, DData db):base(domain, db)
		{
		}
	}
}
