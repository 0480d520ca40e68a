/*
 * Response model gathering meeting-client install status, user name, update availability, contact
 * card features, and Outlook version, locale and architecture.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure;
    using actions;

    public class BackendSettingsResponseModel
    {
        public bool IsMeetingClientInstalled { get; set; }

        public string CurrentUserName { get; set; }

        public bool HasNewUpdate { get; set; }

        public ContactCardFeaturesBinding ContactCardFeatures { get; set; }

        public int OutlookVersion { get; set; }

        public string OutlookLocale { get; set; }

        public string OutlookArchitecture { get; set; }
    }
}
