using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GalsaRio.OutlookLogics.Helpers
{
    /// <summary>
    /// Keeps the localized texts the page sends, by the name of the localization class they fill.
    /// </summary>
    public class I18nHelper
    {
        private Dictionary<string, Dictionary<string, string>> _texts = new Dictionary<string, Dictionary<string, string>>();

        public event EventHandler OnLocalizationsUpdated;

        public void UpdateLocalizations(Dictionary<string, Dictionary<string, string>> localizations)
        {
            _texts = (localizations ?? new Dictionary<string, Dictionary<string, string>>())
                .Where(x => x.Value != null)
                .ToDictionary(x => x.Key, x => x.Value);
            OnLocalizationsUpdated?.Invoke(this, EventArgs.Empty);
        }

        public I18nAccessor<T> GetAccessor<T>() where T : class, new()
        {
            return new I18nAccessor<T>(() => _texts.TryGetValue(typeof(T).Name, out var texts) ? texts : null);
        }
    }

    public class I18nAccessor<T> where T : class, new()
    {
        private readonly Func<Dictionary<string, string>> _texts;

        public I18nAccessor(Func<Dictionary<string, string>> texts)
        {
            _texts = texts;
        }

        /// <summary>
        /// The class filled from the texts received, by property name in any letter case; a
        /// property no text came for keeps the class's default.
        /// </summary>
        public T Localizations
        {
            get
            {
                var localizations = new T();
                foreach (var text in _texts() ?? new Dictionary<string, string>())
                {
                    var property = FindProperty(text.Key);
                    if (property != null && property.CanWrite && text.Value != null)
                    {
                        property.SetValue(localizations, text.Value);
                    }
                }

                return localizations;
            }
        }

        public string GetString(string key)
        {
            return FindProperty(key)?.GetValue(Localizations) as string;
        }

        /// <summary>
        /// Fills each {Name} of the text with the value of the Name property of values.
        /// </summary>
        public string Format(Func<T, string> selector, object values)
        {
            var text = selector(Localizations);
            if (text == null || values == null)
            {
                return text;
            }

            return Regex.Replace(text, @"\{(\w+)\}", match =>
            {
                var property = values.GetType().GetProperty(match.Groups[1].Value);
                return property == null ? match.Value : property.GetValue(values)?.ToString() ?? string.Empty;
            });
        }

        private static PropertyInfo FindProperty(string name)
        {
            return string.IsNullOrEmpty(name)
                ? null
                : typeof(T).GetProperties().FirstOrDefault(x => x.PropertyType == typeof(string) && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
