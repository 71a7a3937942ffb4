/*
 * Loads the config tables into a ConfigComponent and checks how each category indexes its rows: by
 * id, by group and index, by key, by band or chapter. It also checks what comes back for keys that
 * have no row, which is null for some lookups, 0 for some and an empty sequence for others. Every
 * test calls LoadConfigs for a new component. Categories that expose an Instance are checked to be
 * the same object the component holds. The last test feeds the loaded tables to a GM handler that
 * writes a player's abyss attributes.
 */
using ETHotfix;
using ETModel;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        // The tables of the Hotfix this test references, read from tests/Config beside the tests.
        private static ConfigComponent LoadConfigs()
        {
            // The model assembly is registered and the hotfix assembly is added under the ETHotfix
            // key before the component is created, so the config types of both assemblies are
            // known when it reads its tables.
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            return ComponentFactory.Create<ConfigComponent>();
        }

        [Fact]
        public void TheLoaderReadsADataFileIntoItsCategory()
        {
            ConfigComponent config = LoadConfigs();
            // GetCategory returns the same object as the category's static Instance. Count and
            // MaxId both being 3 mean the file holds three rows whose highest id is 3.
            ThemeQuestionPoolConfigCategory category = config.GetCategory<ThemeQuestionPoolConfigCategory>("ThemeQuestionPoolConfig");
            Assert.Same(category, ThemeQuestionPoolConfigCategory.Instance);
            Assert.Equal(3, category.Count);
            Assert.Equal(3, category.MaxId);

            // Get by id returns the row, and an id with no row, such as 9, gives null instead of
            // throwing.
            ThemeQuestionPoolConfig row = config.Get<ThemeQuestionPoolConfig>(1);
            Assert.Equal("q1", row.Question);
            // GetOption takes the option's number, so 2 reads "b" from row 1, while that row's
            // Option_3 column is left null.
            Assert.Equal("b", row.GetOption(2));
            Assert.Null(row.Option_3);
            Assert.Null(config.Get<ThemeQuestionPoolConfig>(9));

            // GetConfig takes two keys: (1, 1) is the very row read by id, (2, 1) has answer 3,
            // and (2, 2) and (3, 1) have no row and give null.
            Assert.Same(row, category.GetConfig(1, 1));
            Assert.Equal(3, category.GetConfig(2, 1).Answer);
            Assert.Null(category.GetConfig(2, 2));
            Assert.Null(category.GetConfig(3, 1));

            // A table without a data file loads empty.
            Assert.Empty(config.GetAll(typeof (ModelConfig)));
        }

        [Fact]
        public void QuestionsAreGroupedByGroupInIndexOrder()
        {
            ThemeQuestionPoolConfigCategory category = LoadConfigs().GetCategory<ThemeQuestionPoolConfigCategory>("ThemeQuestionPoolConfig");
            // Groups come back as 1 and 2. GetMaxIndex is 2 for group 1 and 0 for a group with no
            // rows. GetGroupKeys lists a group's indexes in order. GetConfigs gives null, not an
            // empty list, for an unknown group.
            Assert.Equal(new[] { 1, 2 }, category.GetGroups());
            Assert.Equal(2, category.GetMaxIndex(1));
            Assert.Equal(0, category.GetMaxIndex(3));
            Assert.Equal(new[] { 1, 2 }, category.GetGroupKeys(1));
            Assert.Equal(new[] { "q3" }, category.GetConfigs(2).ConvertAll(c => c.Question));
            Assert.Null(category.GetConfigs(3));
        }

        [Fact]
        public void AttributesAreIndexedByTheirFirstKeyedRow()
        {
            AttrConfigCategory category = LoadConfigs().GetCategory<AttrConfigCategory>("AttrConfig");
            Assert.Same(category, AttrConfigCategory.Instance);
            // Atk resolves to row 1 and reports IsPlus. A key with no row (Def) and a null key
            // both give null rather than throwing.
            Assert.Equal(1, category.GetConfig("Atk").Id);
            Assert.True(category.GetConfig("Atk").IsPlus);
            Assert.Null(category.GetConfig("Def"));
            Assert.Null(category.GetConfig(null));
        }

        [Fact]
        public void HeroSpiritChaptersCountOnlyEnabledCardsAndKeepSkillsApart()
        {
            HeroSpiritConfigCategory category = LoadConfigs().GetCategory<HeroSpiritConfigCategory>("HeroSpiritConfig");
            // A card gives its Achieve when opened and StarAchieve for each of its Star stars.
            Assert.Equal(10 + 5 * 3 + 4 + 3 * 2, category.GetMaxAchieveByChapter(1));
            // The skill row of chapter 2 adds nothing, and sets no item index.
            Assert.Equal(8 + 2, category.GetMaxAchieveByChapter(2));
            // MaxChapter is the highest chapter among the rows, 2 here.
            Assert.Equal(2, category.MaxChapter);
            // The item index lists every card that uses an item: 502 is used by 1001 and 1002, 501
            // only by 1001. An item no card uses gives null.
            Assert.Equal(new[] { 1001, 1002 }, category.GetConfigsByItemId(502).ConvertAll(c => c.Id));
            Assert.Equal(new[] { 1001 }, category.GetConfigsByItemId(501).ConvertAll(c => c.Id));
            Assert.Null(category.GetConfigsByItemId(5));
            // GetSkill finds a chapter's skill row, 2001 for chapter 2, and null for chapter 1,
            // which has none. Passing true to GetConfigsByChapter includes that skill row; without
            // it only card 2003 is listed.
            Assert.Equal(2001, category.GetSkill(2, 1).Id);
            Assert.Null(category.GetSkill(1, 1));
            Assert.Equal(new[] { 2001, 2003 }, category.GetConfigsByChapter(2, true).ConvertAll(c => c.Id));
            Assert.Equal(new[] { 2003 }, category.GetConfigsByChapter(2).ConvertAll(c => c.Id));
            // Attributes and star attributes of the enabled cards, not of the disabled one.
            Assert.Equal(new[] { "Atk", "Hp" }, category.AttrsList.OrderBy(a => a));
        }

        [Fact]
        public void ADanIsTheLastReachedByScoreAndASpecialDanNeedsItsRank()
        {
            ZoneDanConfigCategory category = LoadConfigs().GetCategory<ZoneDanConfigCategory>("ZoneDanConfig");
            // GetRank takes a score and a rank. A negative score still lands on dan 1, scores 100
            // through 199 land on dan 2, and 350 reaches dan 4 when the rank is 10.
            Assert.Equal(1, category.GetRank(-5, 1));
            Assert.Equal(2, category.GetRank(100, 1));
            Assert.Equal(2, category.GetRank(199, 1));
            Assert.Equal(4, category.GetRank(350, 10));
            // Too low a rank for dan 4 falls to dan 3, then to the first dan that is not special.
            Assert.Equal(3, category.GetRank(350, 30));
            Assert.Equal(2, category.GetRank(350, 100));
        }

        [Fact]
        public void ARowsRewardsAreItsBonusPairsUpToTheFirstMissingOne()
        {
            // Import fills the row from a DData of column values, so this test builds a row in
            // memory without any data file.
            FeatureCardConfig card = new FeatureCardConfig();
            card.Import(new DData("Id", 1, "BonusId1", 1001, "BonusNum1", 5, "BonusId2", 0, "BonusNum2", 3, "BonusId3", 1003, "BonusNum3", 2, "BonusNum5", 9));
            DData[] bonus = card.GetBonusList();
            // The pair without an id is left out; no BonusId4 ends the list.
            Assert.Equal(new[] { 1001, 1003 }, bonus.Select(b => b.QueryInt("id")));
            Assert.Equal(new[] { 5, 2 }, bonus.Select(b => b.QueryInt("num")));
            // With these pairs HasDailyBonus is true, and GetFirstBonus is built from the first
            // kept pair, whose id is 1001.
            Assert.True(card.HasDailyBonus);
            Assert.Equal(1001, card.GetFirstBonus().ClassId);
        }

        [Fact]
        public void AProductIsFoundByItsIdOrByTheOtherStoresRemoteId()
        {
            ChargeConfigCategory category = LoadConfigs().GetCategory<ChargeConfigCategory>("ChargeConfig");
            // GetProduct matches only this store's ProductId, so kgem1, an id of the other store,
            // is not found by it.
            Assert.Equal(2, category.GetProduct("gem2").Id);
            Assert.Null(category.GetProduct("kgem1"));
            // The other store's id comes back as ToRemoteProduct made it, prefix and all.
            Assert.Equal("gem1", category.GetOtherProduct(ChargeConfig.ToRemoteProduct("kgem1")).ProductId);
            // A plain local id that was not passed through ToRemoteProduct gives null.
            Assert.Null(category.GetOtherProduct("gem2"));
        }

        [Fact]
        public void RoleTeamsAreFoundByNumberTypeGroupAndTheme()
        {
            RoleTeamConfigCategory category = LoadConfigs().GetCategory<RoleTeamConfigCategory>("RoleTeamConfig");
            // A type names its lowest team; a team number without a row is its own type.
            Assert.Equal(11, category.GetConfig(TeamType.AreaGodFall1).Id);
            Assert.Equal(TeamType.AreaGodFall1, TeamConfig.GetTeamType(12));
            Assert.Equal(TeamType.AbyssEnemy, TeamConfig.GetTeamType(3));
            // GetConfigs lists a group's teams in id order: group 7 holds teams 11 and 12, and
            // group 8 gives null. GetConfigsByTheme with false lists team 21 for theme 3001.
            Assert.Equal(new[] { 11, 12 }, category.GetConfigs(7).ConvertAll(c => c.Id));
            Assert.Null(category.GetConfigs(8));
            Assert.Equal(new[] { 21 }, category.GetConfigsByTheme(3001, false).ConvertAll(c => c.Id));
            // The shared teams leave out a number without a row.
            Assert.Equal(new[] { 12 }, category.GetConfig(11).MulitList.Select(c => c.Id));
            // Team 12 is not multi. AreaGodFall1 is a multi-skill mutex type. Reinforcement is off
            // for team 12 and on for team 1.
            Assert.False(category.GetConfig(12).IsMulti);
            Assert.True(TeamConfig.IsMultiSkillMutex(TeamType.AreaGodFall1));
            Assert.False(TeamConfig.EnableReinforcement(12));
            Assert.True(TeamConfig.EnableReinforcement(1));
        }

        [Fact]
        public void AHerosAwakeningsCountUpToItsAwakenLevel()
        {
            UnitAwakenHeroConfigCategory category = LoadConfigs().GetCategory<UnitAwakenHeroConfigCategory>("UnitAwakenHeroConfig");
            // Unit 600 has awaken data and 700 has none. For unit 500, GetCongfig finds the row of
            // awaken 2, GetNextCongfig finds the row after it, and there is none after 3.
            Assert.True(category.HaveAwakenData(600));
            Assert.False(category.HaveAwakenData(700));
            Assert.Equal(2, category.GetCongfig(500, 2).Id);
            Assert.Equal(3, category.GetNextCongfig(500, 2).Id);
            Assert.Null(category.GetNextCongfig(500, 3));
            // GetJobConfig finds row 1 at awaken 3 and null at awaken 0. GetAwakenBuffs at awaken
            // 2 lists only row 2.
            Assert.Equal(1, category.GetJobConfig(500, 3).Id);
            Assert.Null(category.GetJobConfig(500, 0));
            Assert.Equal(new[] { 2 }, category.GetAwakenBuffs(500, 2).ConvertAll(c => c.Id));
            // The main skill rises from awaken 2 at unit level 30; skill 2 from awaken 3.
            Assert.True(category.AwakenMainSkill(500, 2, 30));
            Assert.False(category.AwakenMainSkill(500, 2, 29));
            // The third argument picks the child skill. Skill 2 stays closed at awaken 2 even at
            // unit level 99, and opens at awaken 3 from unit level 1.
            Assert.False(category.AwakenChildSkill(500, 2, 2, 99));
            Assert.True(category.AwakenChildSkill(500, 3, 2, 1));
        }

        [Fact]
        public void ACollectionGroupIsFoundByItsSkillOrByAnyOfItsCollections()
        {
            CollectionGroupConfigCategory category = LoadConfigs().GetCategory<CollectionGroupConfigCategory>("CollectionGroupConfig");
            // The skill and collection lookups return 0 when nothing matches, while
            // GetCollectionsById gives an empty sequence. Any one collection of group 1, such as
            // 103, returns all three of the group's collections.
            Assert.Equal(1, category.GetSkillGroup(5001));
            Assert.Equal(0, category.GetSkillGroup(0));
            Assert.Equal(1, category.GetGroupByCollection(102));
            Assert.Equal(0, category.GetGroupByCollection(999));
            Assert.Equal(new[] { 101, 102, 103 }, category.GetCollectionsById(103));
            Assert.Empty(category.GetCollectionsById(999));
        }

        [Fact]
        public void AShapeIsFoundByItsItemOrSkillAndListedByQuality()
        {
            ShapesConfigCategory category = LoadConfigs().GetCategory<ShapesConfigCategory>("ShapesConfig");
            // Shapes and items map both ways: shape 102 gives item 9102, and item 9103 gives shape
            // 103.
            Assert.Equal(9102, category.GetShapeItem(102));
            Assert.Equal(103, category.GetShape(9103));
            Assert.Equal(103, category.GetShapeBySkill(7003));
            Assert.Equal(0, category.GetShapeBySkill(0));
            // Skills is compared after ordering because the test does not rely on its order.
            // GetShapesByQuality returns item ids, 9101 and 9103 for quality 5.
            Assert.Equal(new[] { 7001, 7003 }, category.Skills.OrderBy(s => s));
            Assert.Equal(new[] { 9101, 9103 }, category.GetShapesByQuality(5));
        }

        [Fact]
        public void TalentNodesAreLayeredAndSlotsCountTheSlotNodesInIdOrder()
        {
            EngramForgeCustomConfigCategory category = LoadConfigs().GetCategory<EngramForgeCustomConfigCategory>("EngramForgeCustomConfig");
            // GetArrange is 2. Layer 1 holds nodes 1 and 2, and a layer with no nodes gives null.
            Assert.Equal(2, category.GetArrange());
            Assert.Equal(new[] { 1, 2 }, category.GetNodes(1).ConvertAll(c => c.Id));
            Assert.Null(category.GetNodes(3));
            // Slot 2's node is row 3 and its Points hold 2, while slot 3 has no node and gives
            // null.
            Assert.Equal(3, category.GetSlotNode(2).Id);
            Assert.Null(category.GetSlotNode(3));
            Assert.Equal(new[] { 2 }, category.GetSlotNode(2).Points);
        }

        [Fact]
        public void TohnoLevelsAreGroupedByChapter()
        {
            TohnoLevelConfigCategory category = LoadConfigs().GetCategory<TohnoLevelConfigCategory>("TohnoLevelConfig");
            // Chapter 1 lists its levels with SubIds 1 and 2 in order. An unknown chapter gives an
            // empty list, not null.
            Assert.Equal(new[] { 1, 2 }, category.GetLevel(1).ConvertAll(c => c.SubId));
            Assert.Empty(category.GetLevel(9));
        }

        [Fact]
        public void ADiamondAdventureNodeIsFoundByLevelAndIndex()
        {
            DiamondAdventureDataConfigCategory category = LoadConfigs().GetCategory<DiamondAdventureDataConfigCategory>("DiamondAdventureDataConfig");
            // Level 1's list comes back as 2 then 1, so it is not sorted by id. GetConfig(1, 2) is
            // row 1, (2, 1) is a last node, and level 3 has nothing.
            Assert.Equal(new[] { 2, 1 }, category.GetConfigs(1).ConvertAll(c => c.Id));
            Assert.Equal(1, category.GetConfig(1, 2).Id);
            Assert.True(category.GetConfig(2, 1).IsLast);
            Assert.Null(category.GetConfig(3, 1));
        }

        [Fact]
        public void ADroneLevelIsFoundInTheBandThatHoldsIt()
        {
            DroneLevelConfigCategory category = LoadConfigs().GetCategory<DroneLevelConfigCategory>("DroneLevelConfig");
            // Level 10 falls in row 1's band and level 11 in row 2's, so the bands end at 10 and
            // 20. Level 21 is past the group's max of 20 and gives null. An unknown group gives an
            // empty list.
            Assert.Equal(1, category.GetConfig(1, 10).Id);
            Assert.Equal(2, category.GetConfig(1, 11).Id);
            Assert.Null(category.GetConfig(1, 21));
            Assert.Equal(20, category.GetMaxLevel(1));
            Assert.Empty(category.GetConfigs(9));
        }

        [Fact]
        public void ExploreRowsAreGroupedWithTheirChapterZeroRowAsFallback()
        {
            ExploreConfigCategory category = LoadConfigs().GetCategory<ExploreConfigCategory>("ExploreConfig");
            // Group 2 is marked Disable. Group 1 answers by chapter and a second key.
            ExploreGroup group = category.GetGroups().Single(g => g.Id == 1);
            Assert.True(category.GetGroups().Single(g => g.Id == 2).Disable);
            // Chapter 4 has its own row 2.
            Assert.Equal(2, group.GetConfig(4, 1).Id);
            // The disabled chapter-5 row is dropped, so chapter 5 falls back to the chapter-0 row.
            Assert.Equal(1, group.GetConfig(5, 1).Id);
            // For chapter 2 the second key decides: 2 finds nothing, while 3 gives row 1. The
            // one-argument lookup gives null for 1.
            Assert.Null(group.GetConfig(2, 2));
            Assert.Equal(1, group.GetConfig(2, 3).Id);
            Assert.Null(group.GetConfig(1));
        }

        [Fact]
        public void TrialTowerStoreysAreGroupedByTowerInStoreyOrder()
        {
            TrialTowerRewardConfigCategory category = LoadConfigs().GetCategory<TrialTowerRewardConfigCategory>("TrialTowerRewardConfig");
            // The true tower lists rows 2 then 1, so storey order differs from id order. The false
            // tower has row 3 at storey 1 and nothing at storey 2.
            Assert.Equal(new[] { 2, 1 }, category.GetGroup(true).ConvertAll(c => c.Id));
            Assert.Equal(3, category.GetConfig(false, 1).Id);
            Assert.Null(category.GetConfig(false, 2));
        }

        [Fact]
        public void TheAbyssGmGrantsThePackedAttributeOrEveryAllTeamOne()
        {
            // The returned component is not kept; loading is needed only so the tables are in
            // place before the handler runs.
            LoadConfigs();
            Player player = new Player { Id = "ab1".UID(), Guid = "ab1" };
            player.Role = new Role(player, new DData());
            // Id 0 asks for every all-team attribute, which with this data adds just 1. GetResult
            // is read at once because the handler's task is expected to be already complete.
            new abyss_oper().Handle(player, new DData("type", "abyss_attr", "id", 0)).GetResult();
            Assert.Equal(new[] { 1 }, player.AbyssInfo.AttrList);
            // 21 is job 2 with row 1; the packed id is what is kept.
            new abyss_oper().Handle(player, new DData("type", "abyss_attr", "id", 21)).GetResult();
            // The second grant appends to the list rather than replacing it.
            Assert.Equal(new[] { 1, 21 }, player.AbyssInfo.AttrList);
        }
    }
}
