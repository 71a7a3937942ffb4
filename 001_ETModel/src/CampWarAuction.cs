/*
 * Carries camp war auction data: a page with the faction's lots and the player's own state, plus
 * records, deliveries and small push messages for bid and refund updates. Each class writes its
 * fields with BufferWriter and reads them back in the same order with BufferReader. Nested objects
 * are written inline by their own Serialize. CampWarAuctionPageData also supplies ReadObject,
 * which the record and dispatch classes use to read their nested objects.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
	[JsonBinary(130)]
	public class CampWarAuctionPageData : AJsonBinary<CampWarAuctionPageData>
	{
		public bool WorldAuctionReady;
		public int FactionId;
		public int FactionRank;
		/// <summary>
		/// Lots and Self start non-null so that a freshly built page can be serialized at once,
		/// since Serialize dereferences both.
		/// </summary>
		public List<CampWarAuctionLotData> Lots = new List<CampWarAuctionLotData>();
		public CampWarAuctionSelfData Self = new CampWarAuctionSelfData();

		/// <summary>
		/// Reads a variable-length count, then that many lots. A count of zero or below yields a
		/// new empty list rather than null, so Lots is never null after Deserialize. For example, a
		/// count of 2 reads two full CampWarAuctionLotData records back to back.
		/// </summary>
		internal static List<CampWarAuctionLotData> ReadLots(BufferReader reader)
		{
			int count = reader.ReadVarLenInt32();
			if (count <= 0) return new List<CampWarAuctionLotData>();
			var values = new List<CampWarAuctionLotData>(count);
			for (int i = 0; i < count; i++) values.Add(ReadObject<CampWarAuctionLotData>(reader));
			return values;
		}

		/// <summary>
		/// Writes the count before the items so that ReadLots knows how many to read; values must
		/// not be null.
		/// </summary>
		internal static void WriteLots(BufferWriter writer, List<CampWarAuctionLotData> values)
		{
			writer.WriteVarLenInt32(values.Count);
			foreach (var value in values) value.Serialize(writer);
		}

		/// <summary>
		/// Builds a fresh T with its parameterless constructor and fills it from the reader, so the
		/// returned object never shares state with the field it replaces.
		/// </summary>
		internal static T ReadObject<T>(BufferReader reader) where T : Serializer.IBufferFormatter, new()
		{
			var value = new T();
			value.Deserialize(reader);
			return value;
		}

		/// <summary>
		/// Field order here mirrors Serialize exactly: the ready flag, the faction id and rank, the
		/// lot list, then the self block.
		/// </summary>
		public override void Deserialize(BufferReader reader)
		{
			WorldAuctionReady = reader.ReadBool();
			FactionId = reader.ReadVarLenInt32();
			FactionRank = reader.ReadVarLenInt32();
			Lots = ReadLots(reader);
			Self = ReadObject<CampWarAuctionSelfData>(reader);
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteBool(WorldAuctionReady);
			writer.WriteVarLenInt32(FactionId);
			writer.WriteVarLenInt32(FactionRank);
			WriteLots(writer, Lots);
			Self.Serialize(writer);
		}
	}

	/// <summary>
	/// Full state of one auction lot. The lot push message repeats LotId, Version, BidPrice, Bidder
	/// and BidderName, but in its own order.
	/// </summary>
	[JsonBinary(131)]
	public class CampWarAuctionLotData : AJsonBinary<CampWarAuctionLotData>
	{
		public int LotId;
		public int FactionId;
		public int AuctionType;
		public int ItemId;
		public int ItemNum;
		public int StartPrice;
		public int BidPrice;
		public int Version;
		public string Bidder;
		public string BidderName;

		public override void Deserialize(BufferReader reader)
		{
			LotId = reader.ReadVarLenInt32();
			FactionId = reader.ReadVarLenInt32();
			AuctionType = reader.ReadVarLenInt32();
			ItemId = reader.ReadVarLenInt32();
			ItemNum = reader.ReadVarLenInt32();
			StartPrice = reader.ReadVarLenInt32();
			BidPrice = reader.ReadVarLenInt32();
			Version = reader.ReadVarLenInt32();
			Bidder = reader.ReadString();
			BidderName = reader.ReadString();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(LotId);
			writer.WriteVarLenInt32(FactionId);
			writer.WriteVarLenInt32(AuctionType);
			writer.WriteVarLenInt32(ItemId);
			writer.WriteVarLenInt32(ItemNum);
			writer.WriteVarLenInt32(StartPrice);
			writer.WriteVarLenInt32(BidPrice);
			writer.WriteVarLenInt32(Version);
			writer.WriteString(Bidder);
			writer.WriteString(BidderName);
		}
	}

	[JsonBinary(132)]
	public class CampWarAuctionSelfData : AJsonBinary<CampWarAuctionSelfData>
	{
		public long RefundAmount;
		public int RefundVersion;
		/// <summary>
		/// These lists may be null: Deserialize assigns them only when a count is above zero, and
		/// Serialize writes a null list as count 0, so null and empty look the same on the wire.
		/// </summary>
		public List<int> WatchedLotIds;
		public List<int> BidLotIds;

		public override void Deserialize(BufferReader reader)
		{
			RefundAmount = reader.ReadVarLenInt64();
			RefundVersion = reader.ReadVarLenInt32();
			// Each list is a variable-length count followed by that many variable-length ids,
			// watched ids first, then bid ids. With a count of 0 the field keeps its prior value.
			int count = reader.ReadVarLenInt32();
			if (count > 0)
			{
				WatchedLotIds = new List<int>(count);
				for (int i = 0; i < count; i++) WatchedLotIds.Add(reader.ReadVarLenInt32());
			}
			count = reader.ReadVarLenInt32();
			if (count > 0)
			{
				BidLotIds = new List<int>(count);
				for (int i = 0; i < count; i++) BidLotIds.Add(reader.ReadVarLenInt32());
			}
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt64(RefundAmount);
			writer.WriteVarLenInt32(RefundVersion);
			writer.WriteVarLenInt32(WatchedLotIds?.Count ?? 0);
			if (WatchedLotIds != null) foreach (var id in WatchedLotIds) writer.WriteVarLenInt32(id);
			writer.WriteVarLenInt32(BidLotIds?.Count ?? 0);
			if (BidLotIds != null) foreach (var id in BidLotIds) writer.WriteVarLenInt32(id);
		}
	}

	[JsonBinary(133)]
	public class CampWarAuctionRecordData : AJsonBinary<CampWarAuctionRecordData>
	{
		public long Time;
		public int AuctionType;
		public int Result;
		public int LotId;
		public int FactionId;
		public int SourceRank;
		public int ItemId;
		public int ItemNum;
		public int SelfBidPrice;
		public int FinalPrice;
		/// <summary>
		/// Winner starts as a new RoleFigureInfo so that Serialize can write it on a fresh record;
		/// Deserialize replaces it with a newly read instance.
		/// </summary>
		public RoleFigureInfo Winner = new RoleFigureInfo();

		public override void Deserialize(BufferReader reader)
		{
			Time = reader.ReadVarLenInt64();
			AuctionType = reader.ReadVarLenInt32();
			Result = reader.ReadVarLenInt32();
			LotId = reader.ReadVarLenInt32();
			FactionId = reader.ReadVarLenInt32();
			SourceRank = reader.ReadVarLenInt32();
			ItemId = reader.ReadVarLenInt32();
			ItemNum = reader.ReadVarLenInt32();
			SelfBidPrice = reader.ReadVarLenInt32();
			FinalPrice = reader.ReadVarLenInt32();
			Winner = CampWarAuctionPageData.ReadObject<RoleFigureInfo>(reader);
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt64(Time);
			writer.WriteVarLenInt32(AuctionType);
			writer.WriteVarLenInt32(Result);
			writer.WriteVarLenInt32(LotId);
			writer.WriteVarLenInt32(FactionId);
			writer.WriteVarLenInt32(SourceRank);
			writer.WriteVarLenInt32(ItemId);
			writer.WriteVarLenInt32(ItemNum);
			writer.WriteVarLenInt32(SelfBidPrice);
			writer.WriteVarLenInt32(FinalPrice);
			Winner.Serialize(writer);
		}
	}

	/// <summary>
	/// One delivery entry keyed by Guid. Amount and Time are 64-bit variable-length values; the
	/// other numbers are 32-bit.
	/// </summary>
	[JsonBinary(134)]
	public class CampWarAuctionDeliveryData : AJsonBinary<CampWarAuctionDeliveryData>
	{
		public string Guid;
		public int Type;
		public int AuctionType;
		public int ItemId;
		public int ItemNum;
		public long Amount;
		public int Price;
		public long Time;

		public override void Deserialize(BufferReader reader)
		{
			Guid = reader.ReadString();
			Type = reader.ReadVarLenInt32();
			AuctionType = reader.ReadVarLenInt32();
			ItemId = reader.ReadVarLenInt32();
			ItemNum = reader.ReadVarLenInt32();
			Amount = reader.ReadVarLenInt64();
			Price = reader.ReadVarLenInt32();
			Time = reader.ReadVarLenInt64();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteString(Guid);
			writer.WriteVarLenInt32(Type);
			writer.WriteVarLenInt32(AuctionType);
			writer.WriteVarLenInt32(ItemId);
			writer.WriteVarLenInt32(ItemNum);
			writer.WriteVarLenInt64(Amount);
			writer.WriteVarLenInt32(Price);
			writer.WriteVarLenInt64(Time);
		}
	}

	[JsonBinary(135)]
	public class CampWarAuctionLotPushData : AJsonBinary<CampWarAuctionLotPushData>
	{
		public int LotId;
		public int Version;
		public int BidPrice;
		public string Bidder;
		public string BidderName;

		public override void Deserialize(BufferReader reader)
		{
			LotId = reader.ReadVarLenInt32();
			Version = reader.ReadVarLenInt32();
			BidPrice = reader.ReadVarLenInt32();
			Bidder = reader.ReadString();
			BidderName = reader.ReadString();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(LotId);
			writer.WriteVarLenInt32(Version);
			writer.WriteVarLenInt32(BidPrice);
			writer.WriteString(Bidder);
			writer.WriteString(BidderName);
		}
	}

	/// <summary>
	/// Pairs a faction id with a lot push message. The push is written inline right after the
	/// faction id, with no separate length.
	/// </summary>
	[JsonBinary(136)]
	public class CampWarAuctionLotDispatchData : AJsonBinary<CampWarAuctionLotDispatchData>
	{
		public int FactionId;
		public CampWarAuctionLotPushData Lot = new CampWarAuctionLotPushData();

		public override void Deserialize(BufferReader reader)
		{
			FactionId = reader.ReadVarLenInt32();
			Lot = CampWarAuctionPageData.ReadObject<CampWarAuctionLotPushData>(reader);
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(FactionId);
			Lot.Serialize(writer);
		}
	}

	/// <summary>
	/// Carries only the refund pair of the self block, in the same order and encoding as the first
	/// two fields of CampWarAuctionSelfData.
	/// </summary>
	[JsonBinary(137)]
	public class CampWarAuctionSelfPushData : AJsonBinary<CampWarAuctionSelfPushData>
	{
		public long RefundAmount;
		public int RefundVersion;

		public override void Deserialize(BufferReader reader)
		{
			RefundAmount = reader.ReadVarLenInt64();
			RefundVersion = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt64(RefundAmount);
			writer.WriteVarLenInt32(RefundVersion);
		}
	}
}
