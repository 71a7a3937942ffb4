/*
 * Tests for the data layer. They cover binary round trips through BufferWriter and BufferReader,
 * and the byte and JSON forms of DData. They also cover JsonBinary classes carried inside DData
 * and attribute modifier chains that notify listeners. The rest check dirty tracking and exports
 * in a domain, container and entity tree, flag-masked patch groups, and unit links resolved among
 * a role's units.
 */
using System.Collections.Generic;
using ETModel;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        [Fact]
        public void BufferWriterAndReaderRoundTripEachKind()
        {
            // The reads below mirror the writes one for one and in the same order; the final IsEnd
            // check confirms each read consumed exactly the bytes its write produced.
            BufferWriter writer = BufferWriter.Current;
            // Edge values for the variable-length forms: a negative int, int.MaxValue and
            // long.MinValue, so sign handling and the widest encodings are both exercised.
            writer.WriteVarLenInt32(-300);
            writer.WriteVarLenInt32(int.MaxValue);
            writer.WriteVarLenInt64(long.MinValue);
            writer.WriteInt64(-2);
            writer.WriteInt16(-1234);
            writer.WriteInt8(-7);
            writer.WriteBool(true);
            writer.WriteString("名字");
            // Null and empty strings are written separately and must come back as null and ""
            // respectively, so the string encoding has to tell them apart.
            writer.WriteString(null);
            writer.WriteString("");
            using BufferReader reader = BufferReader.GetInstance(writer.ToArray());
            Assert.Equal(-300, reader.ReadVarLenInt32());
            Assert.Equal(int.MaxValue, reader.ReadVarLenInt32());
            Assert.Equal(long.MinValue, reader.ReadVarLenInt64());
            Assert.Equal(-2, reader.ReadInt64());
            Assert.Equal(-1234, reader.ReadInt16());
            Assert.Equal(-7, reader.ReadInt8());
            Assert.True(reader.ReadBool());
            Assert.Equal("名字", reader.ReadString());
            Assert.Null(reader.ReadString());
            Assert.Equal("", reader.ReadString());
            Assert.True(reader.IsEnd);
        }

        [Fact]
        public void DDataKeepsTypesInBytesAndReadsJsonWithDefaults()
        {
            // The constructor takes alternating key/value pairs; "n" is given a null value so the
            // test can check that the key survives.
            DData data = new DData("i", 5, "l", 1L << 40, "s", "x", "b", true, "n", null);
            data.Set("ints", new[] { 1, 2 });
            data.Set("list", new List<DData> { new DData("k", 1), null });
            data.SetData("d", new DData("e", 2.5));

            // The byte round trip must keep exact types: 1L << 40 stays a long, the int[] stays an
            // int[], a null list entry stays null and the null-valued key "n" is still present.
            DData back = DData.FromBytes(data.ToBytes());
            Assert.IsType<long>(back["l"]);
            Assert.Equal(new[] { 1, 2 }, back["ints"]);
            Assert.Null(back.QueryDataList("list")[1]);
            Assert.Equal(1, back.QueryDataList("list")[0].QueryInt("k"));
            Assert.True(back.ContainsKey("n"));

            // The JSON form goes through ToRedis and RestoreJson, so the checks read through Query
            // methods that convert values. Missing keys give the supplied default, null or false,
            // and malformed JSON gives null.
            DData json = DData.RestoreJson(data.ToRedis());
            Assert.Equal(1L << 40, json.QueryLong("l"));
            Assert.Equal(2.5f, json.QueryData("d").QueryFloat("e"));
            // A JSON array comes back as object[]; the list query converts it and keeps the result.
            Assert.Equal(new List<int> { 1, 2 }, json.QueryIntList("ints"));
            // The converted List<int> replaces the stored value under "ints", so later reads get
            // the list directly.
            Assert.IsType<List<int>>(json["ints"]);
            Assert.Null(json.QueryLongArray("s", false));
            Assert.Equal(7, json.QueryInt("missing", 7));
            Assert.Null(json.QueryString("missing"));
            Assert.False(json.QueryBoolean("missing"));
            Assert.Null(json.QueryDataList("missing"));
            Assert.Null(DData.RestoreJson("{broken"));
        }

        [Fact]
        public void JsonBinaryClassTravelsInsideDDataBytes()
        {
            // Every field is set, including Frame, so the read below shows which fields the wire
            // form carries.
            AreaTrainRole role = new AreaTrainRole { ActorId = 90001, Icon = 3, Dist = -2, Power = 1L << 35, Name = "n", Double = true, Addition = Fix64.New(1.25), BuffTime = 7, Frame = 9 };
            DData back = DData.FromBytes(new DData("role", role, "roles", new List<AreaTrainRole> { role }).ToBytes());

            AreaTrainRole read = back.Query<AreaTrainRole>("role");
            // Deserializing from the bytes builds a new instance rather than returning the
            // original object.
            Assert.NotSame(role, read);
            Assert.Equal((90001L, 3, -2, 1L << 35, "n", true, Fix64.New(1.25), 7L), (read.ActorId, read.Icon, read.Dist, read.Power, read.Name, read.Double, read.Addition, read.BuffTime));
            // Frame is not part of the wire form.
            Assert.Equal(0, read.Frame);
            Assert.Equal(90001L, back.QueryList<AreaTrainRole>("roles")[0].ActorId);
        }

        private class Listener : IValueChangeListener
        {
            /// <summary>
            /// Counts change notifications so the test can check that later source changes call it
            /// again.
            /// </summary>
            public int Calls;

            public void OnValueChanged(object sender) => this.Calls++;
        }

        [Fact]
        public void ModifierChainFollowsItsSourcesAndNotifies()
        {
            BaseAttr attr = BaseAttr.Create("Atk", Fix64.New(100), true);
            Listener listener = new Listener();
            ((IValueChangeSource) attr).AddValueChangeListener(listener);

            PropertyValue bonus = PropertyValue.Create(Fix64.New(10));
            // Adding a 10-point source gives 100 + 10 = 110 and fires the listener at least once.
            attr.RefreshExtValue(bonus, true);
            Assert.Equal(Fix64.New(110), attr.Value);
            int calls = listener.Calls;
            Assert.True(calls > 0);

            // Changing the source value after it is linked updates the attribute with no further
            // Refresh call: 100 + 20 = 120, and the listener fires again.
            bonus.Value = Fix64.New(20);
            Assert.Equal(Fix64.New(120), attr.Value);
            Assert.True(listener.Calls > calls);

            // (initial x PlusTimes + ExtValue) x PlusTimes2: a x2 source doubles the sum.
            attr.RefreshPlusValue(PropertyValue.Create(Fix64.New(2)));
            // With the sum at 100 + 20 = 120, a ×2 source gives 240, while the Initial value stays
            // at 100.
            Assert.Equal(Fix64.New(240), attr.Value);
            Assert.Equal(Fix64.New(100), attr.Initial.Value);
            attr.Dispose();
        }

        /// <summary>
        /// A bare entity that only passes its constructor arguments to DEntity; the container
        /// creates it through its factory.
        /// </summary>
        private class Box : DEntity
        {
            public Box(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
            {
            }
        }

        private class Boxes : DContainer
        {
            public Boxes(DDomain domain, DData db) : base(domain, db, false, true)
            {
            }

            /// <summary>
            /// "p1" is the key under which this container's data sits in the domain's DData,
            /// matching the key loaded below and the key read back from both exports.
            /// </summary>
            public override string DataKey => "p1";

            /// <summary>
            /// The factory the container calls to build each child entity, both for loaded data and
            /// for New.
            /// </summary>
            protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB) => new Box(this, index, entityDB, isDirty);
        }

        private class Store : DDomain
        {
            public Boxes Boxes;

            public Store() : base("Store")
            {
            }

            /// <summary>
            /// Import receives the loaded data and registers the container with the domain; the
            /// field keeps it for the test to reach.
            /// </summary>
            protected override void Import(DData data) => this.Boxes = this.AddDContainer(new Boxes(this, data));
        }

        [Fact]
        public void DomainSendsChangedEntitiesAndPackedValuesKeepTheirNeighbours()
        {
            Store store = new Store();
            // Loading does not mark the store dirty.
            store.Load(new DData("p1", new DData("a", new DData("n", 1))));
            Assert.False(store.IsDirty);
            Box a = store.Boxes.Query<Box>("a");
            Assert.Equal(1, a.GetInt("n"));

            // Writing a value equal to the current one leaves the store clean.
            a.SetInt("n", 1);
            Assert.False(store.IsDirty);
            // Each slot holds 10 bits. Adding 1500 to slot 3 stops at 1023, the largest 10-bit
            // value, and subtracting 3 from an empty slot 1 stops at 0, while slot 2 keeps its 5.
            FragmentValue32 counts = new FragmentValue32("0f", 10);
            counts.Set(a, 2, 5);
            counts.Add(a, 3, 1500);
            counts.Sub(a, 1, 3);
            Assert.Equal((0, 5, 1023), (counts.Get(a, 1), counts.Get(a, 2), counts.Get(a, 3)));
            BitFlagValue32 flags = new BitFlagValue32("0b", 1);
            flags.Set(a, 1);
            // Flag 40 lies beyond a single 32-bit word and must still be kept in the entity's
            // data.
            flags.Set(a, 40);
            flags.Clear(a, 31);
            Assert.Equal((false, true, 41), (flags.Check(a, 1), flags.Check(a, 40), flags.FirstTrue(a, 63) + 1));
            store.Boxes.New("b", new DData("n", 2));
            // Removing a key that does not exist adds nothing to the update.
            store.Boxes.Remove("x");

            // The update holds only the changed entities, a and b, and a's entry is the same
            // instance as its read-only data. Exporting the update clears the dirty state.
            DData update = store.ExportToUpdate().QueryData("p1");
            Assert.Equal(new[] { "a", "b" }, update.Keys);
            Assert.Same(a.GetReadOnlyData(), update["a"]);
            Assert.False(store.IsDirty);

            // A removed entity appears in the next update as its key with a null value, while the
            // database export holds only the remaining b.
            store.Boxes.Remove("a");
            update = store.ExportToUpdate().QueryData("p1");
            Assert.True(update.ContainsKey("a"));
            Assert.Null(update["a"]);
            Assert.Equal(new[] { "b" }, store.ExportToDbase().QueryData("p1").Keys);
        }

        [Fact]
        public void CampWarResultKeepsItsFlagBitsAndPatchCarriesOnlyMaskedGroups()
        {
            // IsNeutral and IsOccupied are checked after the round trip; with NeutralCity set they
            // must come back true and false.
            CampWarAttackResultData result = new CampWarAttackResultData { Flags = CampWarAttackResultFlag.Lose | CampWarAttackResultFlag.NeutralCity, AttackTokenCost = 2, Honor = -5 };
            CampWarAttackResultData read = Serializer.JsonBinary.Deserialize<CampWarAttackResultData>(Serializer.JsonBinary.Serialize(result));
            Assert.Equal((result.Flags, true, false, 2, -5), (read.Flags, read.IsNeutral, read.IsOccupied, read.AttackTokenCost, read.Honor));

            // Fields selects only the Position and MoveToken groups, so AttackToken = 9 is left
            // out of the written bytes.
            CampWarMemberSelfPatchData patch = new CampWarMemberSelfPatchData
            {
                Fields = CampWarMemberSelfPatchField.Position | CampWarMemberSelfPatchField.MoveToken,
                CityId = 7, DefenseLayer = 2, AttackToken = 9, MoveToken = 4, LastMoveTokenRecoverTime = 1L << 40,
            };
            BufferWriter writer = BufferWriter.Current;
            patch.Serialize(writer);
            // Preset values show the effect of the patch: CityId 1 becomes 7, while AttackToken 3
            // and PaidAttackToken 6 outside the mask are left as they are.
            CampWarMemberSelfPatchData self = new CampWarMemberSelfPatchData { CityId = 1, AttackToken = 3, PaidAttackToken = 6 };
            using BufferReader reader = BufferReader.GetInstance(writer.ToArray());
            self.Deserialize(reader);
            // The AttackToken group was neither written nor read: the reader ends and its values stay.
            Assert.True(reader.IsEnd);
            Assert.Equal((7, 2, 3, 6, 4, 1L << 40), (self.CityId, self.DefenseLayer, self.AttackToken, self.PaidAttackToken, self.MoveToken, self.LastMoveTokenRecoverTime));
        }

        [Fact]
        public void ALinkedUnitReadsQualityAndAwakenFromItsPartnerAmongTheRolesUnits()
        {
            DData units = new DData();
            units[1L.UID()] = new DData("UnitId", 1001, "Q", 5, "a", 2);
            // Unit 2's "p3" holds 1, so its Quality and Awaken are read from unit 1 (5 and 2).
            // Unit 3 holds 9, which no unit here has, so it keeps its own Q of 3.
            units[2L.UID()] = new DData("UnitId", 1002, "Q", 1, "p3", 1L);
            units[3L.UID()] = new DData("UnitId", 1003, "Q", 3, "p3", 9L);
            Player player = new Player { Id = "u1".UID(), Guid = "u1" };
            player.Role = new Role(player, new DData("units", units));

            UnitContainer container = player.Role.UnitContainer;
            Assert.Equal(3, container.Count);
            UnitEns linked = container.GetUnit(2);
            Assert.Equal((1002, 5, 2), (linked.UnitId, linked.Quality, linked.Awaken));
            // A link to a unit the role doesn't hold falls back to the unit's own values.
            Assert.Equal(3, container.GetUnit(3).Quality);

            // The setter writes the unit's own value; the read still follows the link.
            linked.Quality = 4;
            Assert.Equal(5, linked.Quality);
            // The exported data for unit 2 shows the setter wrote Q = 4 into the unit's own entry,
            // even though the getter above still returns the linked 5.
            Assert.Equal(4, player.Role.ExportToDbase().QueryData("units").QueryData(2L.UID()).QueryInt("Q"));
        }
    }
}
