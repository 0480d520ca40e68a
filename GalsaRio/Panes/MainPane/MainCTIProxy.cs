/*
 * Wraps each message the add-in sends to the main pane's web page as a named request, handing the
 * name and a payload to the base SendRequest; the constructor passes its script runner to the base
 * class. Most payloads are anonymous objects whose property names repeat the parameter names, so
 * the page sees fields such as total, isVisible or trigger. ConsoleLog alone skips the request
 * path and builds a console.log script that it runs directly.
 */
using System;

using GalsaRio.OutlookLogics;
using GalsaRio.Panes.Cross;

namespace GalsaRio.Panes.MainPane
{
    public class MainCTIProxy : CTIProxyBase
    {
        public MainCTIProxy(Action<string> jsExecuter) : base(jsExecuter)
        {
        }

        public void OauthRedirect(string callbackUri)
        {
            // Called by MainPaneControl with the redirect URL from the login form once OAuth
            // completes, just before that form closes.
            this.SendRequest("oauthRedirect", new { callbackUri });
        }

        public void PostIMCommand(string request)
        {
            // The request string goes through unchanged, not wrapped in an anonymous object like
            // the other payloads.
            this.SendRequest("imCommand", request);
        }

        public void ClickToDial(string selectedText)
        {
            this.SendRequest("callIconToCall", new { selectedText });
        }

        public void ClickToSMS(string selectedText)
        {
            this.SendRequest("callIconToSMS", new { selectedText });
        }

        public void TryExpandApp()
        {
            this.SendRequest("expandApp", new { });
        }

        public void ContactsRefreshed(int total)
        {
            this.SendRequest("contactsRefreshed", new { total });
        }

        public void ConsoleLog(string title, object args = null)
        {
            // Title goes in as a JSON string literal; a null args leaves an empty second argument.
            this.ExecuteJavascript(string.Format("console.log({0}, {1})", title.ToJson(), args?.ToJson()));
        }

        public void NotifyBackendSettingsChanged(object backendSettingsResponseModelSet)
        {
            // The payload is whatever object the caller builds; CheckUpdates sends one with
            // hasUpdates and latestVersion.
            this.SendRequest("notifyBackendSettingsChanged", backendSettingsResponseModelSet);
        }

        public void NotifyCTIPanelVisibleChanged(bool isVisible)
        {
            this.SendRequest("notifyCTIPanelVisibleChanged", new { isVisible });
        }

        public void PopSignIn(string trigger)
        {
            this.SendRequest("popSignIn", new { trigger });
        }

        public void DetectMeeting(string trigger, string location, string body)
        {
            this.SendRequest("detectMeeting", new { trigger, location, body });
        }

        public void ScheduleMeeting(string trigger, string subject, string location, string body, string startUTC, string endUTC)
        {
            this.SendRequest("scheduleMeeting", new { trigger, subject, location, body, startUTC, endUTC });
        }

        public void RemoveMeeting(string trigger, string meetingId, string location, string body)
        {
            this.SendRequest("removeMeeting", new { trigger, meetingId, location, body });
        }
    }
}
