/*
 * Checks how PluginSettings combines the brand's values with app.json. Settings in the file
 * override the brand. UpdateCustomSettings merges into the file and reloads it, and an unreadable
 * file falls back to the brand. Each test starts and ends with no app.json, and a new SettingHub
 * is built after the file is written so that the file is read.
 */
using System;
using System.IO;
using GalsaRio.Settings;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalsaRio.Tests.Settings
{
    /// <summary>
    /// Shares the "app.json" collection with the other tests that write that file.
    /// </summary>
    [Collection("app.json")]
    public class PluginSettingsTests : IDisposable
    {
        private readonly string _appJson = new SettingHub().Paths.GetCustomSettingsFilePath();

        public PluginSettingsTests()
        {
            File.Delete(_appJson);
        }

        public void Dispose()
        {
            File.Delete(_appJson);
        }

        [Fact]
        public void AppJson_OverridesTheBranding()
        {
            var hub = new SettingHub();
            Assert.True(hub.PluginSettings.GetCheckUpdate());
            // With no app.json, the update check is on and the URL comes from the brand.
            Assert.Equal(hub.Branding.brandConfig.updateURL, hub.PluginSettings.GetUpdateUrl());

            File.WriteAllText(_appJson, "{ \"checkUpdate\": false, \"updateURL\": \"http://127.0.0.1:1/u\", \"reloadContactsInterval\": 7200000 }");
            var settings = new SettingHub().PluginSettings;

            Assert.False(settings.GetCheckUpdate());
            Assert.Equal("http://127.0.0.1:1/u", settings.GetUpdateUrl());
            // 7200000 ms is read as a TimeSpan of two hours.
            Assert.Equal(TimeSpan.FromHours(2), settings.TryGetCustomSetting(x => x.reloadContactsInterval));
            // A key that is missing from the file gives the fallback value, 5.
            Assert.Equal(5, settings.TryGetCustomSetting(x => x.initializeDelay, 5));
        }

        [Fact]
        public void UpdateCustomSettings_MergesRemovesNullsAndReloads()
        {
            File.WriteAllText(_appJson, "{ \"inspectPort\": 9000, \"updateURL\": \"http://127.0.0.1:1/u\", \"other\": 1 }");
            var settings = new SettingHub().PluginSettings;

            // inspectPort is changed, the null updateURL removes that key, initializeDelay is
            // added, and "other" is left as it is.
            settings.UpdateCustomSettings(new { inspectPort = 9100, updateURL = (string)null, initializeDelay = 1 });

            var saved = JObject.Parse(File.ReadAllText(_appJson));
            Assert.Equal(9100, (int)saved["inspectPort"]);
            Assert.Null(saved["updateURL"]);
            Assert.Equal(1, (int)saved["other"]);
            // The same settings object sees the new values, so the file was read again after it
            // was written.
            Assert.Equal(9100, settings.GetInspectPort());
            Assert.Equal(1, settings.TryGetCustomSetting(x => x.initializeDelay));
            // With updateURL removed, the URL falls back to the brand's.
            Assert.Equal(new SettingHub().Branding.brandConfig.updateURL, settings.GetUpdateUrl());
        }

        [Fact]
        public void InvalidAppJson_FallsBackToTheBranding()
        {
            File.WriteAllText(_appJson, "{ not json");

            var settings = new SettingHub().PluginSettings;

            // The inspect port comes back as 1234 even though the file cannot be parsed.
            Assert.Equal(1234, settings.GetInspectPort());
            Assert.True(settings.GetCheckUpdate());
            // Updating over an unparsable file throws instead of writing to it.
            Assert.Throws<Newtonsoft.Json.JsonReaderException>(() => settings.UpdateCustomSettings(new { inspect = true }));
        }

        [Fact]
        public void ResourceHub_GivesTheBrandAndItsEmbeddedRibbonLogo()
        {
            Assert.Equal("com.telrario.rcoutlook", ResourceHub.GetBranding().appId);
            using (var logo = ResourceHub.GetEmbeddedRibbonLogo())
            {
                Assert.True(logo.Width > 0);
            }
        }
    }
}
