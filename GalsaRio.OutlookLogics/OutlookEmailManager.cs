/*
 * Returns the subjects of at most ten Inbox items whose sender address equals the given one. The
 * Inbox items are sorted by received time, descending, before an Outlook Restrict filter is
 * applied, and the results are read until the cap is reached.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace GalsaRio.OutlookLogics
{
    public class OutlookEmailManager
    {
        private readonly Application _outlookApp;

        public OutlookEmailManager(Application outlookApp)
        {
            _outlookApp = outlookApp;
        }

        public List<string> GetEmailsRelatedWithContact(string email)
        {
            List<string> results = new List<string>();
            var folder = _outlookApp.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderInbox) as Folder;
            // Each read of folder.Items gives a new collection, so the sorted one is kept.
            var items = folder.Items;
            items.Sort("[ReceivedTime]", true);
            // Single quotes are doubled so the address stays inside the quoted filter value, e.g.
            // a'b becomes a''b; a null email leaves an empty value.
            var inboxItems = items.Restrict("[SenderEmailAddress]='" + email?.Replace("'", "''") + "'");
            int maxResults = 10;
            if (inboxItems != null && inboxItems.Count > 0)
            {
                foreach (MailItem item in inboxItems)
                {
                    // The post-decrement lets the checks at 10 down to 1 pass and breaks on the
                    // 11th item; a null item still uses up one of the ten slots.
                    if (maxResults-- <= 0)
                    {
                        break;
                    }

                    if (item != null)
                    {
                        results.Add(item.Subject);
                    }
                }
            }

            return results;
        }
    }
}
