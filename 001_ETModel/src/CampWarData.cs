/*
 * Binary encoding for camp war map data: city summaries, faction honor and the player's own war
 * state, each written field by field with BufferWriter and read back in the same order.
 * CampWarMapDataCodec holds shared helpers that write a list or array as a variable-length count
 * followed by its elements, and read them back the same way.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
	internal static class CampWarMapDataCodec
	{
		internal static void WriteIntList(BufferWriter writer, List<int> values)
		{
			int count = values.Count;
			writer.WriteVarLenInt32(count);
			for (int i = 0; i < count; i++)
			{
				writer.WriteVarLenInt32(values[i]);
			}
		}

		/// <summary>
		/// Reads the count, then that many variable-length ints. A count of 0 gives an empty list,
		/// while a negative count reaches the List constructor, which throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static List<int> ReadIntList(BufferReader reader)
		{
			int count = reader.ReadVarLenInt32();
			var value = new List<int>(count);
			for (int i = 0; i < count; i++)
			{
				value.Add(reader.ReadVarLenInt32());
			}
			return value;
		}

		/// <summary>
		/// Both array writers need a non-null array with non-null elements, since they read Length
		/// and call Serialize on each entry.
		/// </summary>
		internal static void WriteCityMemberArray(BufferWriter writer, CampWarCityMemberData[] values)
		{
			int count = values.Length;
			writer.WriteVarLenInt32(count);
			for (int i = 0; i < count; i++)
			{
				values[i].Serialize(writer);
			}
		}

		internal static CampWarCityMemberData[] ReadCityMemberArray(BufferReader reader)
		{
			int count = reader.ReadVarLenInt32();
			// A count of zero or below returns the shared empty array, so callers get an array,
			// never null. Each element is then built through CampWarMapSummaryData.ReadObject.
			if (count <= 0) return Array.Empty<CampWarCityMemberData>();
			var values = new CampWarCityMemberData[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = CampWarMapSummaryData.ReadObject<CampWarCityMemberData>(reader);
			}
			return values;
		}

		internal static void WriteHallMemberArray(BufferWriter writer, CampWarHallMemberData[] values)
		{
			int count = values.Length;
			writer.WriteVarLenInt32(count);
			for (int i = 0; i < count; i++)
			{
				values[i].Serialize(writer);
			}
		}

		internal static CampWarHallMemberData[] ReadHallMemberArray(BufferReader reader)
		{
			int count = reader.ReadVarLenInt32();
			if (count <= 0) return Array.Empty<CampWarHallMemberData>();
			var values = new CampWarHallMemberData[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = CampWarMapSummaryData.ReadObject<CampWarHallMemberData>(reader);
			}
			return values;
		}
	}

	[JsonBinary(112)]
	public class CampWarCitySummaryData : AJsonBinary<CampWarCitySummaryData>
	{
		public int Id;
		public int FactionId;
		public long LastBattleTime;
		public int CityVersion;
		public int GuardCount;
		public int StayCount;
		public int DefeatedRobotCount;

		/// <summary>
		/// LastBattleTime is the only 64-bit field. The order Id, FactionId, LastBattleTime,
		/// CityVersion, GuardCount, StayCount, DefeatedRobotCount must match Serialize.
		/// </summary>
		public override void Deserialize(BufferReader reader)
		{
			Id = reader.ReadVarLenInt32();
			FactionId = reader.ReadVarLenInt32();
			LastBattleTime = reader.ReadVarLenInt64();
			CityVersion = reader.ReadVarLenInt32();
			GuardCount = reader.ReadVarLenInt32();
			StayCount = reader.ReadVarLenInt32();
			DefeatedRobotCount = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(Id);
			writer.WriteVarLenInt32(FactionId);
			writer.WriteVarLenInt64(LastBattleTime);
			writer.WriteVarLenInt32(CityVersion);
			writer.WriteVarLenInt32(GuardCount);
			writer.WriteVarLenInt32(StayCount);
			writer.WriteVarLenInt32(DefeatedRobotCount);
		}

		/// <summary>
		/// Any faction id of zero or below counts as neutral, so a city with FactionId 0 or -1
		/// reports true, and one with 3 reports false.
		/// </summary>
		public bool IsNeutral => FactionId <= 0;
	}

	[JsonBinary(113)]
	public class CampWarFactionMapData : AJsonBinary<CampWarFactionMapData>
	{
		public int Id;
		public int Honor;

		public override void Deserialize(BufferReader reader)
		{
			Id = reader.ReadVarLenInt32();
			Honor = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(Id);
			writer.WriteVarLenInt32(Honor);
		}
	}

	[JsonBinary(114)]
	public class CampWarMemberSelfData : AJsonBinary<CampWarMemberSelfData>
	{
		public int Post;
		public int CityId;
		public int LocationType;
		public int DefenseLayer;
		public int AttackToken;
		public int PaidAttackToken;
		public int MoveToken;
		public int PaidMoveToken;
		public long LastAttackTokenRecoverTime;
		public long LastMoveTokenRecoverTime;

		/// <summary>
		/// Eight 32-bit values are read before the two recover times, which are 64-bit. Adding a
		/// field means adding it at the same position in Serialize.
		/// </summary>
		public override void Deserialize(BufferReader reader)
		{
			Post = reader.ReadVarLenInt32();
			CityId = reader.ReadVarLenInt32();
			LocationType = reader.ReadVarLenInt32();
			DefenseLayer = reader.ReadVarLenInt32();
			AttackToken = reader.ReadVarLenInt32();
			PaidAttackToken = reader.ReadVarLenInt32();
			MoveToken = reader.ReadVarLenInt32();
			PaidMoveToken = reader.ReadVarLenInt32();
			LastAttackTokenRecoverTime = reader.ReadVarLenInt64();
			LastMoveTokenRecoverTime = reader.ReadVarLenInt64();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(Post);
			writer.WriteVarLenInt32(CityId);
			writer.WriteVarLenInt32(LocationType);
			writer.WriteVarLenInt32(DefenseLayer);
			writer.WriteVarLenInt32(AttackToken);
			writer.WriteVarLenInt32(PaidAttackToken);
			writer.WriteVarLenInt32(MoveToken);
			writer.WriteVarLenInt32(PaidMoveToken);
			writer.WriteVarLenInt64(LastAttackTokenRecoverTime);
			writer.WriteVarLenInt64(LastMoveTokenRecoverTime);
		}
	}
}
