/*
 * Combines the fixed branding model with optional per-user overrides from app.json to answer
 * runtime questions such as update checks, inspection and view URLs. The overrides are read once
 * in the constructor and cached in _customSetting; UpdateCustomSettings merges new values into the
 * file and reloads that cache, so edits made to the file by other means are not seen. Most getters
 * prefer a set override and otherwise fall back to branding or a fixed default.
 */
using Newtonsoft.Json;
using GalsaRio.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GalsaRio.Settings.Models
{
    public class PluginSettings
    {
        private readonly PathSettings _pathSettings;
        private readonly BrandingModel _brandingModel;
        private CustomSetting _customSetting;

        public PluginSettings(PathSettings pathSettings, BrandingModel brandingModel)
        {
            _pathSettings = pathSettings;
            _brandingModel = brandingModel;
            _customSetting = LoadCustomSettings(pathSettings.GetCustomSettingsFilePath());
        }

        /// <summary>
        /// A missing file, unparseable JSON or a JSON null all yield null, which the getters treat
        /// as "no overrides"; a parse failure is logged, not thrown.
        /// </summary>
        private static CustomSetting LoadCustomSettings(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    return JsonConvert.DeserializeObject<CustomSetting>(File.ReadAllText(filePath));
                }

                catch
                {
                    Logger.Instance.Error("Invalid Custom setting file, please verify the json format");
                }
            }
            return null;
        }

        /// <summary>
        /// Merges by key rather than replacing the file: existing JSON is read into a dictionary,
        /// newSettings is serialized and its keys overwrite, and keys whose value ends up null are
        /// dropped. E.g. file {"checkUpdate":true,"inspectPort":9000} plus new { checkUpdate =
        /// false, inspectPort = (int?)null } writes {"checkUpdate": false}. Unlike
        /// LoadCustomSettings, a malformed existing file makes this throw.
        /// </summary>
        public void UpdateCustomSettings(object newSettings)
        {
            if (newSettings == null)
                throw new ArgumentNullException(nameof(newSettings));

            var settings = new Dictionary<string, object>();
            var filePath = _pathSettings.GetCustomSettingsFilePath();
            if (File.Exists(filePath))
            {
                settings = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(filePath));

            }

            var newSettingsString = JsonConvert.SerializeObject(newSettings);
            var newValueDic = JsonConvert.DeserializeObject<Dictionary<string, object>>(newSettingsString);
            foreach (var keyValuePair in newValueDic)
            {
                settings[keyValuePair.Key] = keyValuePair.Value;
            }

            // Iterates a copy of the keys because removing entries while enumerating Keys would
            // throw.
            foreach (var key in settings.Keys.ToList())
            {
                if (settings[key] == null)
                {
                    settings.Remove(key);
                }
            }

            var newConfigJson = JsonConvert.SerializeObject(settings, Formatting.Indented);
            File.WriteAllText(filePath, newConfigJson, Encoding.UTF8);
            // Reparses the file just written so later getters see the merged result with its typed
            // conversions.
            _customSetting = LoadCustomSettings(filePath);
        }

        /// <summary>
        /// Returns defaultValue when no override file was loaded; getter picks the property, e.g. s
        /// =&gt; s.initializeDelay.
        /// </summary>
        public T TryGetCustomSetting<T>(Func<CustomSetting, T> getter, T defaultValue = default)
        {
            if (_customSetting == null)
            {
                return defaultValue;
            }
            var value = getter(_customSetting);
            // A value equal to default(T), such as false or 0 for non-nullable T, is treated as
            // unset and replaced by defaultValue.
            if (Equals(value, default(T)))
            {
                value = defaultValue;
            }
            return value;
        }

        public bool IsProdBuild()
        {
            return _brandingModel.buildEnv == "prod";
        }

        /// <summary>
        /// On when the override asks for it or the build is not prod, so an override of false
        /// cannot switch inspection off in a non-prod build.
        /// </summary>
        public bool GetInspect()
        {
            if (_customSetting?.inspect == true)
            {
                return true;
            }

            if (!IsProdBuild())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An explicit inspectPort override wins; otherwise the fixed default 1234 is used.
        /// </summary>
        public int GetInspectPort()
        {
            if (_customSetting != null)
            {
                if (_customSetting.inspectPort.HasValue)
                {
                    return _customSetting.inspectPort.Value;
                }
            }
            return 1234;
        }

        /// <summary>
        /// A set override, even false, wins over the branding's checkUpdate; only a missing key
        /// falls back.
        /// </summary>
        public bool GetCheckUpdate()
        {
            if (_customSetting != null)
            {
                if (_customSetting.checkUpdate.HasValue)
                {
                    return _customSetting.checkUpdate.Value;
                }
            }

            return _brandingModel.brandConfig.checkUpdate;
        }

        /// <summary>
        /// Only a null updateURL falls back, so an empty-string override is returned as is.
        /// </summary>
        public string GetUpdateUrl()
        {
            if (_customSetting?.updateURL != null)
            {
                return _customSetting.updateURL;
            }

            return _brandingModel.brandConfig.updateURL;
        }

        /// <summary>
        /// Adds brandId and brandAppId, taken from the branding's code and appId, to a relative
        /// view path through the AppendQueryData string extension.
        /// </summary>
        private string AppendQueryData(string url)
        {
            var queryData = new
            {
                brandId = _brandingModel.brandConfig.code,
                brandAppId = _brandingModel.appId
            };
            return url.AppendQueryData(queryData);
        }

        public string GetMainUrl()
        {
            var url = "resources/views/main/index.html";
            return AppendQueryData(url);
        }

        public string GetSchedulerUrl()
        {
            var url = "resources/views/scheduler/index.html";
            return AppendQueryData(url);
        }
    }
}
