/*
 * Drives the contact and presence managers against an ApplicationClass Outlook object that has one
 * added account. That account's section UID keys the contact cache. The constructor calls Dispose,
 * so each test starts, and also ends, with no app.json and an empty contact cache folder. The
 * tests cover cached contacts coming back as pages, the staleness of latestsync.txt against the
 * reload interval, and presence read from free/busy strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GalsaRio.OutlookLogics;
using GalsaRio.OutlookLogics.Caching;
using GalsaRio.OutlookLogics.Models;
using GalsaRio.Settings;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace GalsaRio.Tests.OutlookLogics
{
    [Collection("app.json")]
    public class ContactsTests : IDisposable
    {
        private readonly SettingHub _settings = new SettingHub();
        private readonly ApplicationClass _outlook = new ApplicationClass();
        private readonly AccountClass _account;
        private readonly string _accountUid;

        public ContactsTests()
        {
            _account = _outlook.Namespace.AddAccount("Ann Lee", "ann@example.com");
            // This UID string is the key the cache provider writes under, for the account the
            // manager will find.
            _accountUid = _account.CurrentUser.PropertyAccessor.BinaryToString(_account.CurrentUser.PropertyAccessor.GetProperty(AccountClass.SectionUidProperty));
            // Clearing here removes anything left over from an earlier test or run.
            Dispose();
        }

        public void Dispose()
        {
            File.Delete(_settings.Paths.GetCustomSettingsFilePath());
            foreach (var entry in Directory.GetFileSystemEntries(_settings.Paths.GetContactCacheFolder()))
            {
                // Entries can be folders or files, and folders are deleted recursively.
                if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
            }
        }

        private static List<ContactModel> Contacts(int from, int count)
        {
            // For example, Contacts(4, 2) yields c4 "Contact 4" and c5 "Contact 5".
            return Enumerable.Range(from, count).Select(i => new ContactModel { Id = "c" + i, DisplayName = "Contact " + i }).ToList();
        }

        [Fact]
        public void CachedContacts_AreServedInTheirPagesInOrder()
        {
            var cache = new JsonFileContactsCacheProvider(_settings.Paths.GetContactCacheFolder(), _accountUid);
            for (var batch = 0; batch < 12; batch++)
            {
                // Batch b holds c(2b) and c(2b+1) and is tagged with b, so the 12 batches hold c0
                // to c23.
                cache.Enqueue(Contacts(batch * 2, 2), batch);
            }
            // The enqueued batches are flushed before the manager is built and loads them.
            cache.Flush();
            var manager = new OutlookContactManager(_outlook, _settings);
            var pages = new List<List<ContactModel>>();

            // The call is waited on synchronously, and each page given to the callback is copied
            // into its own list.
            manager.LoadContactsAsync(false, 50, TimeSpan.Zero, TimeSpan.Zero, page => pages.Add(page.ToList())).Wait();

            // Twelve pages of two come back, matching the cached batches one for one, in the order
            // they were enqueued.
            Assert.Equal(12, pages.Count);
            Assert.All(pages, page => Assert.Equal(2, page.Count));
            Assert.Equal(Enumerable.Range(0, 24).Select(i => "c" + i), pages.SelectMany(x => x).Select(x => x.Id));
            Assert.False(manager.IsLoading);
        }

        [Fact]
        public void IsFreshReloadRequired_FollowsTheLastSyncAndTheInterval()
        {
            var manager = new OutlookContactManager(_outlook, _settings);
            var syncFile = Path.Combine(_settings.Paths.GetContactCacheFolder(), "latestsync.txt");
            // Writes the sync time in UTC with the "s" format; for example, SyncedAgo(3 h) writes
            // the time three hours before now.
            void SyncedAgo(TimeSpan ago) => File.WriteAllText(syncFile, (DateTime.UtcNow - ago).ToString("s"), Encoding.UTF8);

            // With no sync file at all, a reload is required.
            Assert.True(manager.IsFreshReloadRequired());
            SyncedAgo(TimeSpan.FromMinutes(30));
            Assert.False(manager.IsFreshReloadRequired());
            SyncedAgo(TimeSpan.FromHours(3));
            Assert.True(manager.IsFreshReloadRequired());
            SyncedAgo(TimeSpan.FromHours(-1));
            // A negative age puts the sync time in the future, and that also requires a reload.
            Assert.True(manager.IsFreshReloadRequired());

            // 600000 ms is 10 minutes, so the 30-minute-old sync now counts as stale; a new
            // SettingHub is needed to read the new file.
            File.WriteAllText(_settings.Paths.GetCustomSettingsFilePath(), "{ \"reloadContactsInterval\": 600000 }");
            SyncedAgo(TimeSpan.FromMinutes(30));
            Assert.True(new OutlookContactManager(_outlook, new SettingHub()).IsFreshReloadRequired());
        }

        [Fact]
        public void Presences_ComeFromEachContactsFreeBusyString()
        {
            // The free/busy string has 24 characters: eight '1's, then eleven '2's, then five
            // '3's.
            _account.AllUsers.Entries.Add(new AddressEntryClass { Name = "Bob", Address = "bob@example.com", FreeBusy = new string('1', 8) + new string('2', 11) + new string('3', 5) });
            var presences = new OutlookPresenceManager(_outlook, new OutlookContactManager(_outlook, _settings));

            var result = presences.GetPresences(new[] { "bob@example.com" });

            Assert.Equal("bob@example.com", result.Single().Id);
            // Only hours 8 to 18, the '2' run, are expected to give a presence; the other hours
            // give null.
            Assert.Equal(DateTime.Now.Hour >= 8 && DateTime.Now.Hour <= 18 ? "2" : null, result.Single().Presence);
            var freeBusy = OutlookPresenceManager.ParseFreeBusy("00000000" + "0123", DateTime.Today);
            // In "000000000123" each character covers one hour from the given day's start, so
            // 10:30 reads index 10, which is '2'.
            Assert.Equal("2", freeBusy.GetCurrent(DateTime.Today.AddHours(10).AddMinutes(30)));
            Assert.Null(freeBusy.GetCurrent(DateTime.Today.AddHours(2)));
            // Hour 12 lies past the 12-character string, so it gives null; hour 2 reads '0', which
            // also gives null.
            Assert.Null(freeBusy.GetCurrent(DateTime.Today.AddHours(12)));
            Assert.Null(OutlookPresenceManager.ParseFreeBusy("0000000", DateTime.Today).GetCurrent(DateTime.Today));
        }
    }
}
