/*
 * Keeps, in the current user's registry, which brands are registered under this IM provider and
 * which brand holds each contact-card feature. Under the RCIM key, each feature's value holds the
 * bound brand code or empty, Brands holds a comma list, and DefaultBrand and PreviousDefaultIMApp
 * are single strings; the parent key's DefaultIMApp names the active provider. Instance methods
 * that write return the binder for chaining, and GetContactCardFeaturesBinding snapshots the
 * registry into an object that reports each feature's status, which is enabled only while this
 * provider is the default.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace actions
{
    /// <summary>
    /// Holds values read at one moment; the status properties recompute from these fields and do
    /// not reread the registry.
    /// </summary>
    public class ContactCardFeaturesBinding
    {
        private string _brandCode;

        public ContactCardFeatureStatus ClickToDial
        {
            get { return GetFeatureStatus(ClickToDialBindTo); }
        }

        public ContactCardFeatureStatus ClickToSMS
        {
            get { return GetFeatureStatus(ClickToSMSBindTo); }
        }

        /// <summary>
        /// Disabled when this provider is not the default or no brand holds the feature; Off when
        /// another brand holds it; On when the stored code equals this brand's, ignoring case. E.g.
        /// brand "rc" with stored "RC" is On, with "xy" is Off.
        /// </summary>
        private ContactCardFeatureStatus GetFeatureStatus(string bindingResult)
        {
            if (!IsDefaultIMApp || string.IsNullOrWhiteSpace(bindingResult))
            {
                return ContactCardFeatureStatus.Disabled;
            }
            else if (!bindingResult.Equals(_brandCode, StringComparison.OrdinalIgnoreCase))
            {
                return ContactCardFeatureStatus.Off;
            }

            return ContactCardFeatureStatus.On;
        }

        /// <summary>
        /// True only when both features are Disabled; a single Off feature makes it false.
        /// </summary>
        public bool Disabled
        {
            get { return ClickToDial == ContactCardFeatureStatus.Disabled && ClickToSMS == ContactCardFeatureStatus.Disabled; }
        }

        public bool IsDefaultIMApp { get; set; }
        public string ClickToSMSBindTo { get; set; }
        public string ClickToDialBindTo { get; set; }

        public ContactCardFeaturesBinding(string brandCode)
        {
            _brandCode = brandCode;
        }
    }

    public class ContactCardBinder
    {
        /// <summary>
        /// The enum member's name is the registry value name, e.g. ClickToDial; a missing key or
        /// value gives an empty string.
        /// </summary>
        public string GetContactCardFeatureBrandCode(ContactCardFeatureType featureType)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(Constants.RCIMKey))
            {
                if (key != null)
                {
                    return key.GetValue(featureType.ToString(), string.Empty).ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// CreateSubKey opens or creates both keys, so this also works when neither exists yet.
        /// </summary>
        public ContactCardBinder SetRCIMAsDefaultIM()
        {
            var previousDefaultIMApp = string.Empty;
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.IMProvidersKey))
            {
                // If RCIM is already the default, the previous app saved before is kept.
                previousDefaultIMApp = key.GetValue(Constants.DefaultIMApp, string.Empty).ToString();
                key.SetValue(Constants.DefaultIMApp, Constants.RCIM, RegistryValueKind.String);
            }

            using (var key = Registry.CurrentUser.CreateSubKey(Constants.RCIMKey))
            {
                if (previousDefaultIMApp != Constants.RCIM)
                {
                    key.SetValue(Constants.PreviousDefaultIMApp, previousDefaultIMApp, RegistryValueKind.String);
                }
            }
            return this;
        }

        /// <summary>
        /// Reads the default provider and both feature values now; later registry changes do not
        /// reach the returned object.
        /// </summary>
        public ContactCardFeaturesBinding GetContactCardFeaturesBinding(string brandCode)
        {
            return new ContactCardFeaturesBinding(brandCode)
            {
                IsDefaultIMApp = IsRCIMDefaultIMApp(),
                ClickToDialBindTo = GetContactCardFeatureBrandCode(ContactCardFeatureType.ClickToDial),
                ClickToSMSBindTo = GetContactCardFeatureBrandCode(ContactCardFeatureType.ClickToSMS)
            };
        }

        /// <summary>
        /// On stores brandCode, taking the feature from whichever brand held it; Off and Disabled
        /// both store empty, clearing it for every brand.
        /// </summary>
        public ContactCardBinder ToggleContactCardFeature(ContactCardFeatureType feature, ContactCardFeatureStatus status, string brandCode)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.RCIMKey))
            {
                var featureKey = feature.ToString();
                var value = key.GetValue(featureKey, string.Empty) as String;
                if (status == ContactCardFeatureStatus.On)
                {
                    value = brandCode;
                }
                else
                {
                    value = string.Empty;
                }
                key.SetValue(featureKey, value, RegistryValueKind.String);
            }
            return this;
        }

        public string GetDefaultIMApp()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(Constants.IMProvidersKey))
            {
                if (key != null)
                {
                    return key.GetValue(Constants.DefaultIMApp, string.Empty).ToString();
                }
            }

            return string.Empty;
        }

        public bool IsRCIMDefaultIMApp()
        {
            return GetDefaultIMApp().Equals(Constants.RCIM, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adds the code once, with exact case, and rewrites the whole list, e.g. "ab" plus "rc"
        /// gives "ab,rc"; with no existing value, splitting the empty string yields one blank
        /// entry, so the result is ",rc".
        /// </summary>
        public ContactCardBinder BindBrand(string brandCode)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.RCIMKey))
            {
                var brands = key.GetValue(Constants.Brands, string.Empty).ToString().Split(',').ToList();
                if (!brands.Any(it => it == brandCode))
                {
                    brands.Add(brandCode);
                }
                key.SetValue(Constants.Brands, string.Join(",", brands));
            }
            return this;
        }

        /// <summary>
        /// Removes one matching entry and makes the last remaining entry the DefaultBrand, e.g.
        /// "ab,rc,xy" minus "rc" leaves "ab,xy" with DefaultBrand "xy".
        /// </summary>
        public ContactCardBinder UnbindBrand(string brandCode)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.RCIMKey))
            {
                var brands = key.GetValue(Constants.Brands, string.Empty).ToString().Split(',').ToList();
                if (brands.Any(it => it == brandCode))
                {
                    brands.Remove(brandCode);
                    key.SetValue(Constants.Brands, string.Join(",", brands));
                }

                if (brands.Count == 0) //is last
                {
                    key.DeleteValue(Constants.Brands, false);
                }
                else
                {
                    key.SetValue(Constants.DefaultBrand, brands.LastOrDefault(), RegistryValueKind.String);
                }
            }

            // Then releases any feature this brand holds; when this provider is not the default,
            // both read as Disabled and the stored bindings are left as they are.
            var binding = GetContactCardFeaturesBinding(brandCode);
            if (binding.ClickToSMS == ContactCardFeatureStatus.On)
            {
                ToggleContactCardFeature(ContactCardFeatureType.ClickToSMS, ContactCardFeatureStatus.Off, brandCode);
            }
            if (binding.ClickToDial == ContactCardFeatureStatus.On)
            {
                ToggleContactCardFeature(ContactCardFeatureType.ClickToDial, ContactCardFeatureStatus.Off, brandCode);
            }
            return this;
        }

        /// <summary>
        /// Acts only when no non-blank brand remains, and a missing RCIM key counts as none. It
        /// picks the saved previous provider if its subkey still exists, else a fixed fallback name
        /// if that subkey exists, else the first other subkey, else writes empty; e.g. subkeys RCIM
        /// and X with a missing previous Y gives X.
        /// </summary>
        public ContactCardBinder RecoveryDefaultIMApp()
        {
            var anyBrand = false;
            var previousDefaultIMApp = string.Empty;
            using (var key = Registry.CurrentUser.OpenSubKey(Constants.RCIMKey))
            {
                if (key != null)
                {
                    anyBrand = key.GetValue(Constants.Brands, string.Empty).ToString().Split(',').Any(x => !string.IsNullOrWhiteSpace(x));
                    previousDefaultIMApp = key.GetValue(Constants.PreviousDefaultIMApp, string.Empty).ToString();
                }
            }

            if (!anyBrand)
            {
                using (var key = Registry.CurrentUser.OpenSubKey(Constants.IMProvidersKey, true))
                {
                    if (key != null)
                    {
                        var subKeys = key.GetSubKeyNames().Where(x => !string.IsNullOrWhiteSpace(x)).Where(x => x != Constants.RCIM).ToList();
                        var defaultIMApp = string.Empty;
                        if (subKeys.Contains(previousDefaultIMApp))
                        {
                            defaultIMApp = previousDefaultIMApp;
                        }
                        else if (subKeys.Contains("Lync"))
                        {
                            defaultIMApp = "Lync";
                        }
                        else if (subKeys.Any())
                        {
                            defaultIMApp = subKeys.First();
                        }
                        key.SetValue(Constants.DefaultIMApp, defaultIMApp, RegistryValueKind.String);
                    }
                }
            }
            return this;
        }

        public static string GetRCIMDefaultBrand()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(Constants.RCIMKey))
            {
                if (key != null)
                {
                    return key.GetValue(Constants.DefaultBrand, string.Empty).ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates the key if absent; SetValue without a kind stores a string value.
        /// </summary>
        public static void SetRCIMDefaultBrand(string brandCode)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.RCIMKey))
            {
                key.SetValue(Constants.DefaultBrand, brandCode);
            }
        }
    }
    public enum ContactCardFeatureStatus
    {
        Off,
        On,
        Disabled
    }
    /// <summary>
    /// Member names double as registry value names, so renaming ClickToDial or ClickToSMS changes
    /// where bindings are stored.
    /// </summary>
    public enum ContactCardFeatureType
    {
        ClickToDial,
        ClickToSMS
    }
}
