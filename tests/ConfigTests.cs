using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        // The tables of the Hotfix this test references, read from tests/Config beside the tests.
        private static ConfigComponent LoadConfigs()
        {
            DllHelper.RegisterModelAssembly();
            Game.EventSystem.Add("ETHotfix", typeof (ConfigComponentHelper).Assembly);
            return ComponentFactory.Create<ConfigComponent>();
        }

        [Fact]
        public void TheLoaderReadsADataFileIntoItsCategory()
        {
            ConfigComponent config = LoadConfigs();
            ThemeQuestionPoolConfigCategory category = config.GetCategory<ThemeQuestionPoolConfigCategory>("ThemeQuestionPoolConfig");
            Assert.Same(category, ThemeQuestionPoolConfigCategory.Instance);
            Assert.Equal(3, category.Count);
            Assert.Equal(3, category.MaxId);

            ThemeQuestionPoolConfig row = config.Get<ThemeQuestionPoolConfig>(1);
            Assert.Equal("q1", row.Question);
            Assert.Equal("b", row.GetOption(2));
            Assert.Null(row.Option_3);
            Assert.Null(config.Get<ThemeQuestionPoolConfig>(9));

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
            Assert.Equal(1, category.GetConfig("Atk").Id);
            Assert.True(category.GetConfig("Atk").IsPlus);
            Assert.Null(category.GetConfig("Def"));
            Assert.Null(category.GetConfig(null));
        }
    }
}
