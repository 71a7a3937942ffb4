/*
 * Defines message classes that each write their fields to a BufferWriter and read them back from a
 * BufferReader in one fixed order, mostly as variable-length integers, so every Deserialize must
 * stay in step with its Serialize field by field. Nested objects and city lists go through static
 * helpers on CampWarMapSummaryData, which the other classes share. Alongside the messages sit chat
 * constants and PartExResultData, which builds, validates, compares and copies DData records for
 * part refine results, rewriting fixed-point attributes to their raw long form while copying.
 */
using System;
namespace ETModel
{
	[JsonBinary(138)]
	public class CampWarEntryNoticeData : AJsonBinary<CampWarEntryNoticeData>
	{
		public long Version;
		public int WorldAuctionLotCount;
		public int FactionOrderLatestId;
		public long AuctionRefundAmount;
		public int AuctionRefundVersion;
		public CampWarMemberSelfData Self;

		public override void Deserialize(BufferReader reader)
		{
			// Version and AuctionRefundAmount are 64-bit variable-length values and the rest are
			// 32-bit; each read must use the same width its Serialize counterpart wrote.
			Version = reader.ReadVarLenInt64();
			WorldAuctionLotCount = reader.ReadVarLenInt32();
			FactionOrderLatestId = reader.ReadVarLenInt32();
			AuctionRefundAmount = reader.ReadVarLenInt64();
			AuctionRefundVersion = reader.ReadVarLenInt32();
			// Self is optional: a false flag leaves it null, while a true flag makes ReadObject
			// build a fresh CampWarMemberSelfData and fill it from the bytes that follow.
			Self = reader.ReadBool() ? CampWarMapSummaryData.ReadObject<CampWarMemberSelfData>(reader) : null;
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt64(Version);
			writer.WriteVarLenInt32(WorldAuctionLotCount);
			writer.WriteVarLenInt32(FactionOrderLatestId);
			writer.WriteVarLenInt64(AuctionRefundAmount);
			writer.WriteVarLenInt32(AuctionRefundVersion);
			// The presence flag must come before the object so Deserialize knows whether to read
			// one; with Self null, only the false flag is written.
			writer.WriteBool(Self != null);
			Self?.Serialize(writer);
		}
	}

	[JsonBinary(129)]
	public class CampWarAttackResultData : AJsonBinary<CampWarAttackResultData>
	{
		/// <summary>
		/// Flags is a bitmask sent as one int; IsNeutral and IsOccupied each test a single bit, so
		/// both can be true at once.
		/// </summary>
		public CampWarAttackResultFlag Flags;
		public int AttackTokenCost;
		public int QuickMarchCost;
		public int Honor;

		public bool IsNeutral => (Flags & CampWarAttackResultFlag.NeutralCity) != 0;
		public bool IsOccupied => (Flags & CampWarAttackResultFlag.CityOccupied) != 0;

		public override void Deserialize(BufferReader reader)
		{
			Flags = (CampWarAttackResultFlag)reader.ReadVarLenInt32();
			AttackTokenCost = reader.ReadVarLenInt32();
			QuickMarchCost = reader.ReadVarLenInt32();
			Honor = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32((int)Flags);
			writer.WriteVarLenInt32(AttackTokenCost);
			writer.WriteVarLenInt32(QuickMarchCost);
			writer.WriteVarLenInt32(Honor);
		}
	}

	[JsonBinary(128)]
	public class CampWarMemberSelfPatchData : AJsonBinary<CampWarMemberSelfPatchData>
	{
		/// <summary>
		/// Bitmask choosing which of three field groups follow on the wire; a group whose bit is
		/// clear is neither written nor read, so its fields keep whatever value the object already
		/// had (zero on a new object).
		/// </summary>
		public CampWarMemberSelfPatchField Fields;
		public int CityId;
		public int LocationType;
		public int DefenseLayer;
		public int AttackToken;
		public int PaidAttackToken;
		public long LastAttackTokenRecoverTime;
		public int MoveToken;
		public int PaidMoveToken;
		public long LastMoveTokenRecoverTime;

		public override void Deserialize(BufferReader reader)
		{
			// The mask is read first because it decides what follows. Example: Fields = Position |
			// MoveToken reads CityId, LocationType and DefenseLayer, then MoveToken, PaidMoveToken
			// and LastMoveTokenRecoverTime, and skips the three attack-token values.
			Fields = (CampWarMemberSelfPatchField)reader.ReadVarLenInt32();
			if ((Fields & CampWarMemberSelfPatchField.Position) != 0)
			{
				CityId = reader.ReadVarLenInt32();
				LocationType = reader.ReadVarLenInt32();
				DefenseLayer = reader.ReadVarLenInt32();
			}
			if ((Fields & CampWarMemberSelfPatchField.AttackToken) != 0)
			{
				AttackToken = reader.ReadVarLenInt32();
				PaidAttackToken = reader.ReadVarLenInt32();
				LastAttackTokenRecoverTime = reader.ReadVarLenInt64();
			}
			if ((Fields & CampWarMemberSelfPatchField.MoveToken) != 0)
			{
				MoveToken = reader.ReadVarLenInt32();
				PaidMoveToken = reader.ReadVarLenInt32();
				LastMoveTokenRecoverTime = reader.ReadVarLenInt64();
			}
		}

		public override void Serialize(BufferWriter writer)
		{
			// Groups are written in the same Position, AttackToken, MoveToken order that
			// Deserialize checks them; reordering either side shifts every later value.
			writer.WriteVarLenInt32((int)Fields);
			if ((Fields & CampWarMemberSelfPatchField.Position) != 0)
			{
				writer.WriteVarLenInt32(CityId);
				writer.WriteVarLenInt32(LocationType);
				writer.WriteVarLenInt32(DefenseLayer);
			}
			if ((Fields & CampWarMemberSelfPatchField.AttackToken) != 0)
			{
				writer.WriteVarLenInt32(AttackToken);
				writer.WriteVarLenInt32(PaidAttackToken);
				writer.WriteVarLenInt64(LastAttackTokenRecoverTime);
			}
			if ((Fields & CampWarMemberSelfPatchField.MoveToken) != 0)
			{
				writer.WriteVarLenInt32(MoveToken);
				writer.WriteVarLenInt32(PaidMoveToken);
				writer.WriteVarLenInt64(LastMoveTokenRecoverTime);
			}
		}
	}

	[JsonBinary(117)]
	public class CampWarHallMemberData : AJsonBinary<CampWarHallMemberData>
	{
		public long ActorId;
		public int Dist;
		public string Name;
		public int Level;
		public int Icon;
		public int Frame;
		public long Power;
		public long LastOnlineTime;
		public long LastOfflineTime;
		public int No;
		public int Post;
		public int TodayAttackCount;
		public int AttackCount;
		public int CityId;
		public bool AllowDispatch;

		/// <summary>
		/// Online when a login time exists and is not older than the last logout. Example: online
		/// 500 with offline 400 gives true, online 500 with offline 600 gives false, equal times
		/// count as online, and an online time of 0 is always offline.
		/// </summary>
		public bool IsOnline => LastOnlineTime > 0 && LastOnlineTime >= LastOfflineTime;

		public override void Deserialize(BufferReader reader)
		{
			// ActorId uses a fixed-width 64-bit read, unlike the variable-length fields after it,
			// so Serialize must keep WriteInt64 to match.
			ActorId = reader.ReadInt64();
			Dist = reader.ReadVarLenInt32();
			Name = reader.ReadString();
			Level = reader.ReadVarLenInt32();
			Icon = reader.ReadVarLenInt32();
			Frame = reader.ReadVarLenInt32();
			Power = reader.ReadVarLenInt64();
			LastOnlineTime = reader.ReadVarLenInt64();
			LastOfflineTime = reader.ReadVarLenInt64();
			No = reader.ReadVarLenInt32();
			Post = reader.ReadVarLenInt32();
			TodayAttackCount = reader.ReadVarLenInt32();
			AttackCount = reader.ReadVarLenInt32();
			CityId = reader.ReadVarLenInt32();
			AllowDispatch = reader.ReadBool();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteInt64(ActorId);
			writer.WriteVarLenInt32(Dist);
			writer.WriteString(Name);
			writer.WriteVarLenInt32(Level);
			writer.WriteVarLenInt32(Icon);
			writer.WriteVarLenInt32(Frame);
			writer.WriteVarLenInt64(Power);
			writer.WriteVarLenInt64(LastOnlineTime);
			writer.WriteVarLenInt64(LastOfflineTime);
			writer.WriteVarLenInt32(No);
			writer.WriteVarLenInt32(Post);
			writer.WriteVarLenInt32(TodayAttackCount);
			writer.WriteVarLenInt32(AttackCount);
			writer.WriteVarLenInt32(CityId);
			writer.WriteBool(AllowDispatch);
		}
	}

	[JsonBinary(122)]
	public class CampWarHallData : AJsonBinary<CampWarHallData>
	{
		/// <summary>
		/// Both arrays start empty rather than null, so Serialize can take Length and enumerate on
		/// a freshly constructed instance.
		/// </summary>
		public CampWarHallMemberData[] Members = Array.Empty<CampWarHallMemberData>();
		public string LeaderGuid;
		public string[] DeputyGuids = Array.Empty<string>();
		public string Announcement;
		public long AnnouncementTime;
		public bool AllowDispatch;
		public bool AllowOnlineDispatch;

		public override void Deserialize(BufferReader reader)
		{
			// Member records go through CampWarMapDataCodec, and Serialize uses the matching
			// writer at the same position in the stream.
			Members = CampWarMapDataCodec.ReadHallMemberArray(reader);
			LeaderGuid = reader.ReadString();
			// Deputies are sent as a count followed by that many strings; a zero or negative count
			// runs no iterations and yields the shared empty array.
			int deputyCount = reader.ReadVarLenInt32();
			var deputies = new global::System.Collections.Generic.List<string>();
			for (int i = 0; i < deputyCount; i++)
			{
				deputies.Add(reader.ReadString());
			}
			// Reuses Array.Empty when there are no deputies instead of allocating a new
			// zero-length array.
			DeputyGuids = deputies.Count == 0 ? Array.Empty<string>() : deputies.ToArray();
			Announcement = reader.ReadString();
			AnnouncementTime = reader.ReadVarLenInt64();
			AllowDispatch = reader.ReadBool();
			AllowOnlineDispatch = reader.ReadBool();
		}

		public override void Serialize(BufferWriter writer)
		{
			CampWarMapDataCodec.WriteHallMemberArray(writer, Members);
			writer.WriteString(LeaderGuid);
			writer.WriteVarLenInt32(DeputyGuids.Length);
			foreach (string guid in DeputyGuids)
			{
				writer.WriteString(guid);
			}
			writer.WriteString(Announcement);
			writer.WriteVarLenInt64(AnnouncementTime);
			writer.WriteBool(AllowDispatch);
			writer.WriteBool(AllowOnlineDispatch);
		}
	}

	[JsonBinary(123)]
	public class CampWarPublicityData : AJsonBinary<CampWarPublicityData>
	{
		public long Version;
		public long ExpireTime;
		public CampWarPublicityFactionData[] Factions = Array.Empty<CampWarPublicityFactionData>();

		public override void Deserialize(BufferReader reader)
		{
			Version = reader.ReadVarLenInt64();
			ExpireTime = reader.ReadVarLenInt64();
			// Factions is the last field, so returning early on a zero or negative length leaves
			// no bytes of this message unread.
			int length = reader.ReadVarLenInt32();
			if (length <= 0)
			{
				Factions = Array.Empty<CampWarPublicityFactionData>();
				return;
			}
			var factions = new global::System.Collections.Generic.List<CampWarPublicityFactionData>();
			for (int i = 0; i < length; i++)
			{
				// Each faction is read as a full nested object with no presence flag, matching
				// Serialize, which calls Serialize on every element.
				factions.Add(CampWarMapSummaryData.ReadObject<CampWarPublicityFactionData>(reader));
			}
			Factions = factions.ToArray();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt64(Version);
			writer.WriteVarLenInt64(ExpireTime);
			writer.WriteVarLenInt32(Factions.Length);
			for (int i = 0; i < Factions.Length; i++)
			{
				Factions[i].Serialize(writer);
			}
		}
	}

	[JsonBinary(124)]
	public class CampWarPublicityFactionData : AJsonBinary<CampWarPublicityFactionData>
	{
		public int Rank;
		public int FactionId;
		/// <summary>
		/// The three role fields start as new objects so Serialize works on a new instance;
		/// Deserialize replaces them through ReadObject, which never returns null, so they carry no
		/// presence flag.
		/// </summary>
		public RoleModelInfo Leader = new RoleModelInfo();
		public RoleModelInfo Deputy = new RoleModelInfo();
		public RoleModelInfo WarGod = new RoleModelInfo();
		public int MemberCount;
		public int CityCount;

		public override void Deserialize(BufferReader reader)
		{
			Rank = reader.ReadVarLenInt32();
			FactionId = reader.ReadVarLenInt32();
			Leader = CampWarMapSummaryData.ReadObject<RoleModelInfo>(reader);
			Deputy = CampWarMapSummaryData.ReadObject<RoleModelInfo>(reader);
			WarGod = CampWarMapSummaryData.ReadObject<RoleModelInfo>(reader);
			MemberCount = reader.ReadVarLenInt32();
			CityCount = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(Rank);
			writer.WriteVarLenInt32(FactionId);
			Leader.Serialize(writer);
			Deputy.Serialize(writer);
			WarGod.Serialize(writer);
			writer.WriteVarLenInt32(MemberCount);
			writer.WriteVarLenInt32(CityCount);
		}
	}

	[JsonBinary(125)]
	public class CampWarFactionNewsData : AJsonBinary<CampWarFactionNewsData>
	{
		public int Id;
		public long Time;
		public int Type;
		public string ActorName;
		public int ActorDist;
		public int ActorIcon;
		public int ActorFrame;
		public string TargetName;
		public int TargetDist;
		public int TargetIcon;
		public int TargetFrame;

		/// <summary>
		/// Wire order differs from declaration order: both names and distances come before the four
		/// icon and frame values, and Serialize follows the same order, so the two must change
		/// together.
		/// </summary>
		public override void Deserialize(BufferReader reader)
		{
			Id = reader.ReadVarLenInt32();
			Time = reader.ReadVarLenInt64();
			Type = reader.ReadVarLenInt32();
			ActorName = reader.ReadString();
			ActorDist = reader.ReadVarLenInt32();
			TargetName = reader.ReadString();
			TargetDist = reader.ReadVarLenInt32();
			ActorIcon = reader.ReadVarLenInt32();
			ActorFrame = reader.ReadVarLenInt32();
			TargetIcon = reader.ReadVarLenInt32();
			TargetFrame = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(Id);
			writer.WriteVarLenInt64(Time);
			writer.WriteVarLenInt32(Type);
			writer.WriteString(ActorName);
			writer.WriteVarLenInt32(ActorDist);
			writer.WriteString(TargetName);
			writer.WriteVarLenInt32(TargetDist);
			writer.WriteVarLenInt32(ActorIcon);
			writer.WriteVarLenInt32(ActorFrame);
			writer.WriteVarLenInt32(TargetIcon);
			writer.WriteVarLenInt32(TargetFrame);
		}
	}

	[JsonBinary(126)]
	public class CampWarFactionOrderData : AJsonBinary<CampWarFactionOrderData>
	{
		public const int MaxCount = 30;
		public int Id;
		public long Time;
		public string AuthorName;
		public int AuthorPost;
		public string Text;

		public override void Deserialize(BufferReader reader)
		{
			Id = reader.ReadVarLenInt32();
			Time = reader.ReadVarLenInt64();
			AuthorName = reader.ReadString();
			AuthorPost = reader.ReadVarLenInt32();
			Text = reader.ReadString();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(Id);
			writer.WriteVarLenInt64(Time);
			writer.WriteString(AuthorName);
			writer.WriteVarLenInt32(AuthorPost);
			writer.WriteString(Text);
		}
	}

	[JsonBinary(120)]
	public class CampWarCityMemberData : AJsonBinary<CampWarCityMemberData>
	{
		public long ActorId;
		public int Dist;
		public string Name;
		public int Icon;
		public int Frame;
		public int Level;
		public long Power;
		public int No;
		public int Post;
		public int DefenseLayer;

		public override void Deserialize(BufferReader reader)
		{
			// ActorId is fixed-width here as in the hall member record, while the remaining ints
			// and Power are variable-length.
			ActorId = reader.ReadInt64();
			Dist = reader.ReadVarLenInt32();
			Name = reader.ReadString();
			Icon = reader.ReadVarLenInt32();
			Frame = reader.ReadVarLenInt32();
			Level = reader.ReadVarLenInt32();
			Power = reader.ReadVarLenInt64();
			No = reader.ReadVarLenInt32();
			Post = reader.ReadVarLenInt32();
			DefenseLayer = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteInt64(ActorId);
			writer.WriteVarLenInt32(Dist);
			writer.WriteString(Name);
			writer.WriteVarLenInt32(Icon);
			writer.WriteVarLenInt32(Frame);
			writer.WriteVarLenInt32(Level);
			writer.WriteVarLenInt64(Power);
			writer.WriteVarLenInt32(No);
			writer.WriteVarLenInt32(Post);
			writer.WriteVarLenInt32(DefenseLayer);
		}
	}

	[JsonBinary(121)]
	public class CampWarDispatchMemberData : AJsonBinary<CampWarDispatchMemberData>
	{
		public long ActorId;
		public int Dist;
		public string Name;
		public int Icon;
		public int Frame;
		public int Level;
		public long Power;
		public int DefenseLayer;
		public int AttackToken;
		public int MoveToken;

		public override void Deserialize(BufferReader reader)
		{
			ActorId = reader.ReadInt64();
			Dist = reader.ReadVarLenInt32();
			Name = reader.ReadString();
			Icon = reader.ReadVarLenInt32();
			Frame = reader.ReadVarLenInt32();
			Level = reader.ReadVarLenInt32();
			Power = reader.ReadVarLenInt64();
			DefenseLayer = reader.ReadVarLenInt32();
			AttackToken = reader.ReadVarLenInt32();
			MoveToken = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteInt64(ActorId);
			writer.WriteVarLenInt32(Dist);
			writer.WriteString(Name);
			writer.WriteVarLenInt32(Icon);
			writer.WriteVarLenInt32(Frame);
			writer.WriteVarLenInt32(Level);
			writer.WriteVarLenInt64(Power);
			writer.WriteVarLenInt32(DefenseLayer);
			writer.WriteVarLenInt32(AttackToken);
			writer.WriteVarLenInt32(MoveToken);
		}
	}

	[JsonBinary(119)]
	public class CampWarCityDetailData : AJsonBinary<CampWarCityDetailData>
	{
		public CampWarCitySummaryData City;
		public CampWarCityMemberData[] Guards = Array.Empty<CampWarCityMemberData>();
		public CampWarCityMemberData[] Stays = Array.Empty<CampWarCityMemberData>();

		public override void Deserialize(BufferReader reader)
		{
			// Reads City, then Guards, then Stays; both member arrays use the same codec helper,
			// so swapping their order would silently swap the two lists.
			City = CampWarMapSummaryData.ReadObject<CampWarCitySummaryData>(reader);
			Guards = CampWarMapDataCodec.ReadCityMemberArray(reader);
			Stays = CampWarMapDataCodec.ReadCityMemberArray(reader);
		}

		public override void Serialize(BufferWriter writer)
		{
			City.Serialize(writer);
			CampWarMapDataCodec.WriteCityMemberArray(writer, Guards);
			CampWarMapDataCodec.WriteCityMemberArray(writer, Stays);
		}
	}

	[JsonBinary(118)]
	public class CampWarCandidateData : AJsonBinary<CampWarCandidateData>
	{
		public int CandidateNo;
		public RoleFigureInfo Member;
		public string CandidateText;
		public int VoteCount;

		public override void Deserialize(BufferReader reader)
		{
			CandidateNo = reader.ReadVarLenInt32();
			// ReadObject always builds Member, but Serialize calls Member.Serialize directly, so a
			// new instance needs Member set before it is written.
			Member = CampWarMapSummaryData.ReadObject<RoleFigureInfo>(reader);
			CandidateText = reader.ReadString();
			VoteCount = reader.ReadVarLenInt32();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(CandidateNo);
			Member.Serialize(writer);
			writer.WriteString(CandidateText);
			writer.WriteVarLenInt32(VoteCount);
		}
	}

	[JsonBinary(115)]
	public class CampWarMapSummaryData : AJsonBinary<CampWarMapSummaryData>
	{
		public int Version;
		public CampWarCitySummaryData[] Cities = Array.Empty<CampWarCitySummaryData>();

		public override void Deserialize(BufferReader reader)
		{
			Version = reader.ReadVarLenInt32();
			// The city list helpers are shared with CampWarMapPatchData, so both messages encode
			// cities identically.
			Cities = ReadCityList(reader);
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(Version);
			WriteCityList(writer, Cities);
		}

		/// <summary>
		/// Writes the element count, then each city's own serialized body with no per-element flag.
		/// </summary>
		internal static void WriteCityList(BufferWriter writer, CampWarCitySummaryData[] cities)
		{
			int count = cities.Length;
			writer.WriteVarLenInt32(count);
			for (int i = 0; i < count; i++)
			{
				cities[i].Serialize(writer);
			}
		}

		internal static CampWarCitySummaryData[] ReadCityList(BufferReader reader)
		{
			// A zero or negative count returns the shared empty array; otherwise exactly count
			// cities are read, so a count of 3 reads three consecutive city bodies.
			int count = reader.ReadVarLenInt32();
			if (count <= 0)
			{
				return Array.Empty<CampWarCitySummaryData>();
			}
			var cities = new global::System.Collections.Generic.List<CampWarCitySummaryData>();
			for (int i = 0; i < count; i++)
			{
				cities.Add(ReadObject<CampWarCitySummaryData>(reader));
			}
			return cities.ToArray();
		}

		/// <summary>
		/// Generic factory used across this file: it creates a default T through the new()
		/// constraint and lets it fill itself from the reader, so the result is never null.
		/// </summary>
		internal static T ReadObject<T>(BufferReader reader) where T : Serializer.IBufferFormatter, new()
		{
			var value = new T();
			value.Deserialize(reader);
			return value;
		}
	}

	[JsonBinary(116)]
	public class CampWarMapPatchData : AJsonBinary<CampWarMapPatchData>
	{
		public int BaseVersion;
		public int Version;
		public bool Reload;
		public CampWarCitySummaryData[] Cities = Array.Empty<CampWarCitySummaryData>();

		public override void Deserialize(BufferReader reader)
		{
			// The header is BaseVersion, Version and Reload, followed by a city list written with
			// the same helper as the full map summary.
			BaseVersion = reader.ReadVarLenInt32();
			Version = reader.ReadVarLenInt32();
			Reload = reader.ReadBool();
			Cities = CampWarMapSummaryData.ReadCityList(reader);
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteVarLenInt32(BaseVersion);
			writer.WriteVarLenInt32(Version);
			writer.WriteBool(Reload);
			CampWarMapSummaryData.WriteCityList(writer, Cities);
		}
	}

	[JsonBinary(106)]
	public class CastlePeakRole : AJsonBinary<CastlePeakRole>
	{
		public long ActorId;
		public int Region;
		public int Score;
		public int Icon;
		public int Frame;
		public long Power;
		public string Name;
		public string Guid;

		/// <summary>
		/// Counts any ActorId at or below 80000 as a robot, including zero and negative ids.
		/// </summary>
		public bool IsRobot => ActorId <= 80000;

		public override void Deserialize(BufferReader reader)
		{
			ActorId = reader.ReadInt64();
			Region = reader.ReadVarLenInt32();
			Score = reader.ReadVarLenInt32();
			Icon = reader.ReadVarLenInt32();
			Frame = reader.ReadVarLenInt32();
			Power = reader.ReadVarLenInt64();
			Name = reader.ReadString();
		}

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteInt64(ActorId);
			writer.WriteVarLenInt32(Region);
			writer.WriteVarLenInt32(Score);
			writer.WriteVarLenInt32(Icon);
			writer.WriteVarLenInt32(Frame);
			writer.WriteVarLenInt64(Power);
			writer.WriteString(Name);
		}

		/// <summary>
		/// Copies the serialized fields plus the derived isRobot flag into a DData under lower
		/// camel-case keys.
		/// </summary>
		public DData Build()
		{
			var data = new DData(14);
			data.Set("actorId", ActorId);
			data.Set("icon", Icon);
			data.Set("frame", Frame);
			data.Set("region", Region);
			data.Set("score", Score);
			data.Set("power", Power);
			data.Set("name", Name);
			data.Set("isRobot", IsRobot);
			return data;
		}
	}

	public class ChatType
	{
		public const int System = 1;
		public const int Normal = 2;
		public const int Emoticon = 3;
		public const int Voice = 4;
		public const int ShareDraw = 5;
		public const int ThemeDraw = 6;
		public const int LegionJoin = 7;
		public const int LegionAid = 8;
		public const int ShareRelic = 9;
		public const int ShareFriendDraw = 10;
		public const int ShareNormalDraw = 11;
		public const int RedPacketThanks = 12;
		public const int WildRoar = 13;
		// 喵喵: number guessed (next after WildRoar); ChatCross drops it where the legion has not joined the zone
		public const int MiaoMiao = 14;

		/// <summary>
		/// Holds the four drawing-share chat types; MiaoMiao and every other type fall outside the
		/// set.
		/// </summary>
		private static readonly global::System.Collections.Generic.HashSet<int> s_ShareChannel = new global::System.Collections.Generic.HashSet<int>()
		{
			ThemeDraw,
			ShareDraw,
			ShareFriendDraw,
			ShareNormalDraw
		};

		public static bool IsShareChannel(int type)
		{
			return s_ShareChannel.Contains(type);
		}

		/// <summary>
		/// Returns the set itself, not a copy, so a caller that adds or removes entries changes
		/// what IsShareChannel reports.
		/// </summary>
		public static global::System.Collections.Generic.HashSet<int> GetShareType()
		{
			return s_ShareChannel;
		}
	}

	public class ChatState
	{
		public const int Normal = 0;
		public const int Forbidden = 1;
		public const int Fraud = 2;
		public const int Illegal = 3;
		public const int Removed = 8;
		public const int Read = 16;
	}

	public class ChatChannel
	{
		public const int Unknow = -1;
		public const int System = 0;
		public const int World = 1;
		public const int Cross = 2;
		public const int Party = 3;
		public const int Friend = 4;
		public const int Share = 5;
		public const int CampWar = 6;

		/// <summary>
		/// Names are looked up by channel number, so their order must follow the constants from
		/// System through CampWar.
		/// </summary>
		private static readonly string[] s_Name =
		{
			"系统",
			"世界",
			"战区",
			"军团",
			"私聊",
			"分享",
			"阵营"
		};

		/// <summary>
		/// Expects a channel from 0 to 6; Unknow (-1) or any other value falls outside the array
		/// and throws IndexOutOfRangeException.
		/// </summary>
		public static string GetName(int channel)
		{
			return s_Name[channel];
		}
	}

	public static class PartExResultData
	{
		/// <summary>
		/// Create writes this into every record under SchemaVersionKey.
		/// </summary>
		public const int CurrentSchemaVersion = 1;
		public const string SchemaVersionKey = "v";
		public const string ResultIdKey = "rid";
		public const string UnitIdKey = "uid";
		public const string LevelKey = "lv";
		public const string QualityKey = "q";
		public const string BaseAttrsKey = "ba";
		public const string RefineAttrsKey = "ra";
		public const string ScoreKey = "s";
		public const string DismantleEssenceKey = "de";
		public const string TargetIidKey = "ti";
		public const string TargetRevisionKey = "tr";
		public const string TaskIdKey = "task";
		public const string SequenceKey = "seq";
		public const string CreatedTimeKey = "ct";
		public const string RefineConfigIdKey = "id";
		public const string RefineAttrKey = "a";
		/// <summary>
		/// RefineValueKey shares the text "v" with SchemaVersionKey; the two do not collide,
		/// because Create puts the schema version on the result record while CreateRefineAttr puts
		/// the value on each separate refine entry.
		/// </summary>
		public const string RefineValueKey = "v";
		public const string ForgeResponseResultKey = "result";
		public const string ForgeResponseLevelKey = "forgeLevel";
		public const string ForgeResponseExpKey = "forgeExp";
		public const string ForgeResponseInstalledKey = "installed";
		public const string ForgeResponseIidKey = "iid";
		public const string ResolveResponseUseNewKey = "useNew";
		public const string ResolveDismantleOldKey = "dismantleOld";
		public const string ResolveRequestSwapOnlyKey = "swapOnly";
		public const string ResolveRequestResultIdKey = "resultId";
		public const string ResolveResponseResultIdKey = "resultId";
		public const string ResolveResponseEssenceItemIdKey = "essenceItemId";
		public const string ResolveResponseEssenceKey = "essence";
		public const string ResolveResponseIidKey = "iid";
		public const string ResolveResponseUnitKey = "unit";
		public const string ResolveResponseHasNextKey = "hasNext";
		public const string RecoverResponseHasPendingKey = "hasPending";
		public const string RecoverResponseResultKey = "result";
		public const string PowerPreviewRequestKey = "previewPower";
		public const string PowerPreviewKey = "powerPreview";
		public const string PowerBeforeKey = "before";
		public const string PowerAfterKey = "after";
		public const string PowerChangedKey = "powerChanged";

		/// <summary>
		/// Accepts a preview only for a positive resultId equal to the record's rid, with before
		/// and after both present and non-negative, a positive target iid and a target revision
		/// present. Presence is tested with Query because QueryLong falls back to 0, which would
		/// let a missing before value pass as a real 0.
		/// </summary>
		public static bool IsPowerPreview(DData preview, long resultId)
		{
			return resultId > 0 &&
				preview != null &&
				preview.QueryLong(ResultIdKey, 0) == resultId &&
				preview.Query(PowerBeforeKey) != null &&
				preview.Query(PowerAfterKey) != null &&
				preview.QueryLong(PowerBeforeKey, 0) >= 0 &&
				preview.QueryLong(PowerAfterKey, 0) >= 0 &&
				preview.QueryLong(TargetIidKey, 0) > 0 &&
				preview.Query(TargetRevisionKey) != null;
		}

		public static long GetPowerDelta(DData preview)
		{
			// Returns the signed change from before to after: before 1200 and after 1350 give 150,
			// and a drop gives a negative delta. It checks nothing itself, so validate the preview
			// with IsPowerPreview first.
			return preview.QueryLong(PowerAfterKey, 0) - preview.QueryLong(PowerBeforeKey, 0);
		}

		public static bool IsSamePowerPreview(DData expected, DData current, long resultId)
		{
			// Both previews must pass IsPowerPreview for the same resultId before their before,
			// after, target iid and revision are compared; any difference, or either preview being
			// invalid, gives false.
			return IsPowerPreview(expected, resultId) &&
				IsPowerPreview(current, resultId) &&
				expected.QueryLong(PowerBeforeKey, 0) == current.QueryLong(PowerBeforeKey, 0) &&
				expected.QueryLong(PowerAfterKey, 0) == current.QueryLong(PowerAfterKey, 0) &&
				expected.QueryLong(TargetIidKey, 0) == current.QueryLong(TargetIidKey, 0) &&
				expected.QueryInt(TargetRevisionKey, 0) == current.QueryInt(TargetRevisionKey, 0);
		}

		public static DData Create(
			long resultId,
			int unitId,
			int level,
			int quality,
			DData baseAttrs,
			DData[] refineAttrs,
			int score,
			int dismantleEssence,
			long targetIid,
			int targetRevision,
			long taskId,
			int sequence,
			long createdTime)
		{
			// Every key is written, so readers find a complete record. Cloning rewrites Atk,
			// Defend, Hp and each refine value to raw fixed-point longs, and a null baseAttrs or
			// refineAttrs becomes an empty DData or an empty array.
			DData data = new DData();
			data.SetInt(SchemaVersionKey, CurrentSchemaVersion);
			data.SetLong(ResultIdKey, resultId);
			data.SetInt(UnitIdKey, unitId);
			data.SetInt(LevelKey, level);
			data.SetInt(QualityKey, quality);
			data.SetData(BaseAttrsKey, CloneBaseAttrs(baseAttrs) ?? new DData());
			data.Set(RefineAttrsKey, CloneRefineAttrs(refineAttrs) ?? new DData[0]);
			data.SetInt(ScoreKey, score);
			data.SetInt(DismantleEssenceKey, dismantleEssence);
			data.SetLong(TargetIidKey, targetIid);
			data.SetInt(TargetRevisionKey, targetRevision);
			data.SetLong(TaskIdKey, taskId);
			data.SetInt(SequenceKey, sequence);
			data.SetLong(CreatedTimeKey, createdTime);
			return data;
		}

		public static DData CreateRefineAttr(int configId, string attr, global::Fix64 value)
		{
			DData data = new DData();
			data.SetInt(RefineConfigIdKey, configId);
			data.Set(RefineAttrKey, attr);
			// Stores the Fix64's raw internal value as a long rather than a converted number,
			// keeping the exact fixed-point bits.
			data.SetLong(RefineValueKey, value.internal_value);
			return data;
		}

		public static DData Clone(DData source)
		{
			// Null stays null, which lets CloneRefineAttrs and CloneResults keep null slots.
			if (source == null)
			{
				return null;
			}

			DData result = new DData();
			foreach (System.Collections.Generic.KeyValuePair<string, object> item in source)
			{
				// The ba and pxba keys both hold base attributes and get the attribute-converting
				// copy; ra and pxra are handled the same way as refine arrays.
				if (item.Key == BaseAttrsKey || item.Key == "pxba")
				{
					result.SetData(item.Key, CloneBaseAttrs(item.Value as DData));
				}
				else if (item.Key == RefineAttrsKey || item.Key == "pxra")
				{
					// Refine arrays are fetched through QueryDataArray rather than item.Value,
					// then each entry is cloned and its v rewritten raw.
					result.Set(item.Key, CloneRefineAttrs(source.QueryDataArray(item.Key, false)));
				}
				else
				{
					// All other values, such as the schema version and the ids, go through
					// CloneValue, which recurses into nested DData and one-dimensional arrays.
					result.Set(item.Key, CloneValue(item.Value));
				}
			}
			return result;
		}

		public static DData CloneBaseAttrs(DData source)
		{
			if (source == null)
			{
				return null;
			}

			DData cloned = new DData();
			// The raw rewrites below act on the new DData after CopyDeeply, not on source; only
			// Atk, Defend and Hp are converted, and other keys stay as copied.
			cloned.CopyDeeply(source, true);
			StoreAttrRaw(cloned, "Atk");
			StoreAttrRaw(cloned, "Defend");
			StoreAttrRaw(cloned, "Hp");
			return cloned;
		}

		public static DData[] CloneRefineAttrs(DData[] source)
		{
			if (source == null)
			{
				return null;
			}

			// The result has the same length as source; a null entry stays null and skips the raw
			// rewrite.
			DData[] result = new DData[source.Length];
			for (int i = 0; i < source.Length; i++)
			{
				result[i] = Clone(source[i]);
				if (result[i] != null)
				{
					StoreAttrRaw(result[i], RefineValueKey);
				}
			}
			return result;
		}

		public static DData[] CloneResults(DData[] source)
		{
			if (source == null)
			{
				return null;
			}

			// Clones whole result records element by element; Clone converts their nested ba and
			// ra values, while top-level keys are copied unchanged.
			DData[] result = new DData[source.Length];
			for (int i = 0; i < source.Length; i++)
			{
				result[i] = Clone(source[i]);
			}
			return result;
		}

		private static void StoreAttrRaw(DData data, string key)
		{
			// Absent keys are skipped so no attribute is added; a present one is read as Fix64 and
			// replaced by its internal long.
			if (data.Query(key) != null)
			{
				data.SetLong(key, data.QueryFix64(key).internal_value);
			}
		}

		private static object CloneValue(object value)
		{
			// A nested DData is copied through Clone, so its own ba and ra keys get the same
			// conversion.
			DData valueData = value as DData;
			if (valueData != null)
			{
				return Clone(valueData);
			}

			Array array = value as Array;
			// Only one-dimensional arrays are handled here: Array.Clone copies the slots, then
			// each element is replaced by its own recursive copy, walking from the lower to the
			// upper bound so non-zero-based arrays work too.
			if (array != null && array.Rank == 1)
			{
				Array cloned = (Array)array.Clone();
				for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
				{
					cloned.SetValue(CloneValue(array.GetValue(i)), i);
				}
				return cloned;
			}

			// Multidimensional arrays and all other values, such as numbers and strings, are
			// returned as they are, so any reference types among them end up shared between source
			// and copy.
			return value;
		}
	}
}
