/*
 * Holds a flat snapshot of login, permission, call, loading and readiness flags plus path and
 * locale strings. Every member is a settable property with no logic.
 * MainCTIStateChangedRequestPayload carries it as its State.
 */
using System;

namespace GalsaRio.Panes.MainPane
{
    /// <summary>
    /// This states are used in the JS and represents the state of CTI
    /// </summary>
    public class MainCTIState
    {
        public Boolean LoggedIn { get; set; }

        public String LoggedInTrigger { get; set; }

        public String CurrentPath { get; set; }

        public String CurrentLocale { get; set; }

        public Boolean OfflineMode { get; set; }

        public Boolean HasCurrentActiveCalls { get; set; }

        public Boolean HasCallingPermission { get; set; }

        public Boolean HasMessagesPermission { get; set; }

        public Boolean HasMeetingPermission { get; set; }

        public Boolean SelectToSMSEnabled { get; set; }

        public Boolean SelectToDialEnabled { get; set; }

        public Boolean IsLoading { get; set; }

        public Boolean IsRcVideo { get; set; }

        /// <summary>
        /// Ready and IsLoading are set independently; nothing here keeps them consistent.
        /// </summary>
        public Boolean Ready { get; set; }
    }
}
