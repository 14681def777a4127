using System;
using System.IO;
using System.Linq;
using GSDPro;
using RenveLix.Tools;
using Xunit;

namespace RenveLix.Tests
{
    /// <summary>
    /// The settings are one instance for the whole program, so these tests run alone.
    /// </summary>
    [CollectionDefinition("Settings", DisableParallelization = true)]
    public class SettingsCollection
    {
    }

    /// <summary>
    /// The settings through GloableConfigManager as GloableConfigViewModel's OK and import and the next
    /// start call it (the view model's constructor needs WPF, so it can't run here). Each test
    /// starts from the defaults with its settings file and .gsd folder in a folder of its own.
    /// </summary>
    [Collection("Settings")]
    public class SettingsTests : IDisposable
    {
        private readonly GloableConfigManager before = GloableConfigManager.Instance;
        private readonly string configPath = GloableConfigManager.ConfigPath;
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;

        public SettingsTests()
        {
            SetInstance(new GloableConfigManager());
            GloableConfigManager.ConfigPath = Path.Combine(dir, "GloableConfig.xml");
            GloableConfigManager.Instance.GsdDir = Path.Combine(dir, "GSD") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(GloableConfigManager.Instance.GsdDir);
        }

        public void Dispose()
        {
            SetInstance(before);
            GloableConfigManager.ConfigPath = configPath;
            Directory.Delete(dir, true);
        }

        private static void SetInstance(GloableConfigManager instance)
        {
            typeof(GloableConfigManager).GetProperty("Instance").SetValue(null, instance);
        }

        [Fact]
        public void SavedSettingsAndTheImportedGsdAreWhatTheNextStartLoads()
        {
            GloableConfigManager settings = GloableConfigManager.Instance;
            // Import: the file is copied into the .gsd folder, and the folder's list shows it.
            File.Copy(ProfileFixture.GsdPath, settings.GsdDir + "Imported.gsd", true);
            Assert.Contains("Imported.gsd", Directory.EnumerateFiles(new AioGloableConfig().GsdDir, "*.gsd").Select(Path.GetFileName));
            // OK: the chosen language, accent and .gsd are saved.
            settings.CurrentLanguage = settings.Languages.Single(l => l.LanguageName == "中文").Language;
            settings.Accent = "Red";
            settings.GsdFileName = "Imported.gsd";
            GloableConfigManager.SaveConfig();

            // The next start reads the settings file, then loads the .gsd they name.
            SetInstance(new GloableConfigManager());
            GloableConfigManager.LoadConfig();
            settings = GloableConfigManager.Instance;
            Assert.Equal(new[] { "CN", "Red", "Imported.gsd" }, new[] { settings.CurrentLanguage, settings.Accent, settings.GsdFileName });
            ISO15745Profile profile;
            using (FileStream stream = File.OpenRead(settings.GsdDir + settings.GsdFileName))
            {
                profile = (ISO15745Profile)XmlSerializeHelper.Deserialize(typeof(ISO15745Profile), stream);
            }
            Assert.NotNull(profile.FindDeviceAccessPointItem(ModelTests.Gateway));
        }

        [Fact]
        public void WithoutASettingsFileTheDefaultsStay()
        {
            GloableConfigManager defaults = GloableConfigManager.Instance;
            GloableConfigManager.LoadConfig();
            Assert.Same(defaults, GloableConfigManager.Instance);
        }
    }
}
