using System.IO;
using ETModel;
using Xunit;

namespace Tests
{
    public class ThemeTests
    {
        [Fact]
        public void AZoneThemeModuleKeepsOneEntryPerPeriodAndTheRunningOneAsWorking()
        {
            DllHelper.RegisterModelAssembly();
            Assert.Contains(typeof (ThemeBossModule), ThemeModule.GetTypes(typeof (IZoneThemeModule)));
            Assert.DoesNotContain(ThemeModule.GetTypes(typeof (IZoneThemeModule)), t => t.IsAbstract);

            var module = new ThemeBossModule();
            Assert.Null(module.GetWorking(7));
            module.Start(7, 1000);
            module.GetWorking(7).Damage = 50;
            module.Start(7, 2000);
            Assert.Equal(0, module.GetWorking(7).Damage);
            Assert.Equal(50, module.GetValue(7, 1000).Damage);
            Assert.Same(module.GetValue(7, 1000), module.Get(7, 1000));
            Assert.Null(module.Get(8, 1000));

            module.Stop(7);
            Assert.Null(module.GetWorking(7));
            module.Clear();
            Assert.Equal(0, module.GetValue(7, 1000).Damage);
        }

        [Fact]
        public void AThemeModuleSavesOnlyChangesUnlessAllAndReadsItsFileBack()
        {
            ThemeModule.DataPath = Path.Combine(Path.GetTempPath(), "theme-tests-" + System.Guid.NewGuid().ToString("N"));
            string file = Path.Combine(ThemeModule.DataPath, nameof (ThemeBossModule));
            var module = new ThemeBossModule();
            module.Start(3, 500);
            module.GetWorking(3).Stage = 2;
            module.GetWorking(3).Damage = 1234567890123;
            module.Save();
            Assert.True(File.Exists(file));

            File.Delete(file);
            module.Save();
            Assert.False(File.Exists(file));
            ETTask saving = module.SaveAsync(true);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => saving.IsCompleted, 5000));
            saving.GetResult();
            Assert.True(File.Exists(file));

            var restored = new ThemeBossModule();
            restored.Read(DData.RestoreJson(File.ReadAllText(file)));
            Assert.Equal(2, restored.GetValue(3, 500).Stage);
            Assert.Equal(1234567890123, restored.GetValue(3, 500).Damage);
            Assert.Null(restored.GetWorking(3));
            Directory.Delete(ThemeModule.DataPath, true);
        }
    }
}
