/*
 * Loads address-book contacts for each Outlook account, maps them to ContactModel and passes them
 * to a caller's callback in pages. Each account's contacts are also cached as JSON batches under
 * the contact cache folder. Unless a fresh reload is asked for, cached batches are replayed first
 * and only accounts without a cache are read from Outlook. All loads share one static lock, so
 * calls from any instance run one at a time. After each account read, a timestamp file records the
 * sync time, which IsFreshReloadRequired compares with the configured reload interval.
 */
using Microsoft.Office.Interop.Outlook;

using GalsaRio.Infrastructure;
using GalsaRio.OutlookLogics.Caching;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.OutlookLogics.Models;
using GalsaRio.Settings;

using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

using Newtonsoft.Json;
using GalsaRio.Settings.Models;

namespace GalsaRio.OutlookLogics
{
    public class OutlookContactManager
    {
        private const string ALL_USERS_LIST_NAME = "All Users";
        /// <summary>
        /// MAPI property tag read from both account users and address lists. Its value, turned into
        /// a string, names an account's cache and ties each address list to its account.
        /// </summary>
        private const string PR_EMSMDB_SECTION_UID = "http://schemas.microsoft.com/mapi/proptag/0x3D150102";
        /// <summary>
        /// File under the cache root holding the UTC time of the last account read from Outlook.
        /// </summary>
        private const string LATEST_SYNC_FILE = "latestsync.txt";
        /// <summary>
        /// Static, so this flag and the lock below are shared by every instance.
        /// </summary>
        private static bool _isLoading = false;
        private static object _locker = new object();

        private readonly Microsoft.Office.Interop.Outlook.Application _outlookApp;
        private readonly SettingHub _settings;
        private readonly string _cacheRoot;

        public OutlookContactManager(Microsoft.Office.Interop.Outlook.Application outlookApp, SettingHub settings)
        {
            _outlookApp = outlookApp;
            _settings = settings;
            _cacheRoot = _settings.Paths.GetContactCacheFolder().AssertDirectoryWritable();

            // Sets a static folder on Contact, so each new manager overwrites it for all contacts.
            Models.Contact.ContactPictureLocalFolder = _settings.Paths.GetAvatarsCacheFolder();
        }


        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
        }


        public Task LoadContactsAsync(bool freshReload, Action<IEnumerable<ContactModel>> contactsPoster)
        {
            // Defaults: 50 contacts per page, 2 seconds between live pages and 200 ms between
            // cached batches.
            int pageSize = 50;
            TimeSpan throttleSleep = TimeSpan.FromSeconds( 2);
            TimeSpan cacheThrottleSleep = TimeSpan.FromMilliseconds( 200);

            return LoadContactsAsync(freshReload, pageSize, throttleSleep, cacheThrottleSleep, contactsPoster);
        }


        public Task LoadContactsAsync(bool freshReload, int pageSize, TimeSpan throttleSleep, TimeSpan cacheThrottleSleep, Action<IEnumerable<ContactModel>> contactsPoster)
        {
            return Task.Run(() =>
            {
                // Random id without dashes that tags this run in the elapsed-time log message.
                var uniqueId = Guid.NewGuid().ToString().Replace("-", string.Empty);
                // LogElapsed hands back the exception instead of throwing. Rethrowing it below
                // makes the returned task fault.
                var exception = ActionHelper.LogElapsed(
                $"{nameof(LoadContactsAsync)} [uniqueId {uniqueId}] [freshReload {freshReload}]",
                () => LoadContactsWithLocker(freshReload, pageSize, throttleSleep, cacheThrottleSleep, contactsPoster));

                if (exception != null)
                    throw exception;
            });
        }


        public IEnumerable<ContactModel> LoadContacts(bool freshReload = false)
        {
            var contacts = new List<ContactModel>();
            // Runs on the caller's thread with no pauses. With Int32.MaxValue as page size, live
            // contacts never fill a page and arrive in one final flush per account.
            LoadContactsWithLocker(freshReload, Int32.MaxValue, null, null, items => contacts.AddRange(items));
            return contacts;
        }


        private void LoadContactsWithLocker(bool freshReload, int pageSize, TimeSpan? throttleSleep, TimeSpan? cacheThrottleSleep, Action<IEnumerable<ContactModel>> contactsPoster)
        {
            // Waits for any other load, async ones included. The finally resets _isLoading even
            // when loading throws.
            lock (_locker)
            {
                try
                {
                    _isLoading = true;
                    LoadContactsCore(freshReload, pageSize, throttleSleep, cacheThrottleSleep, contactsPoster);
                }
                finally
                {
                    _isLoading = false;
                }
            }
        }


        private void LoadContactsCore(bool freshReload, int pageSize, TimeSpan? throttleSleep, TimeSpan? cacheThrottleSleep, Action<IEnumerable<ContactModel>> contactsPoster)
        {
            if (pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }

            if (contactsPoster == null)
            {
                throw new ArgumentNullException(nameof(contactsPoster));
            }

            var accounts = _outlookApp.Session.Accounts;
            // Keyed by each account user's EntryID; ToDictionary throws if two accounts share one.
            var accountsMap = accounts.OfType<Account>()
                .Select(it =>
                {
                    var entryId = it.CurrentUser.EntryID;
                    var userName = it.UserName;
                    var displayName = it.DisplayName;
                    // The binary section UID is converted to a string so it can name a cache
                    // provider and be compared with address lists.
                    var accountUid = (string)it.CurrentUser.PropertyAccessor.BinaryToString(it.CurrentUser.PropertyAccessor.GetProperty(PR_EMSMDB_SECTION_UID));
                    return new
                    {
                        EntryID = entryId,
                        UserName = userName,
                        DisplayName = displayName,
                        AccountUID = accountUid
                    };
                })
                .ToDictionary(it => it.EntryID);

            // UIDs of accounts whose cache was replayed; the live pass skips them.
            var cachedAccounts = new List<string>();
            if (!freshReload)
            {
                foreach (var kvp in accountsMap)
                {
                    var provider = new JsonFileContactsCacheProvider(_cacheRoot, kvp.Value.AccountUID);
                    // LoadBatches reports whether a cache was found. Each batch is posted first,
                    // and the cache pause follows it.
                    var isLoaded = provider.LoadBatches(contacts =>
                    {
                        contactsPoster(contacts);
                        if (cacheThrottleSleep != null)
                        {
                            Thread.Sleep(cacheThrottleSleep.Value);
                        }
                    });
                    if (isLoaded)
                    {
                        cachedAccounts.Add(kvp.Value.AccountUID);
                    }
                }

                // Every account was served from cache, so Outlook's address lists are never read.
                if (cachedAccounts.Count == accountsMap.Count)
                {
                    return;
                }
            }

            // Without a network, only cached accounts have been posted; the rest are skipped
            // without error.
            if (!NetworkChecker.IsNetworkAvailable)
            {
                return;
            }

            var addressLists = _outlookApp.Session.AddressLists.OfType<AddressList>().ToList();
            // Account of the session's current user; only this account also reads the default
            // Contacts folder below.
            var currentUserAccountId = accountsMap[_outlookApp.Session.CurrentUser.EntryID].AccountUID;
            foreach (Account account in accounts)
            {
                var accountId = accountsMap[account.CurrentUser.EntryID].AccountUID;
                // On a fresh reload, every account is read again even if it has a cache.
                if (!freshReload && cachedAccounts.Contains(accountId))
                {
                    continue;
                }
                var batchIndex = 0;
                var batchContacts = new List<ContactModel>();

                var cacheProvider = new JsonFileContactsCacheProvider(_cacheRoot, accountId);
                // Old batches of this account are removed before any new batch is written.
                cacheProvider.Clear();


                // Writes the current batch under its index, flushes the cache, then posts a copy
                // so the caller is unaffected by the later Clear. The throttle pause follows only
                // full pages, never the final one.
                Action<bool> postContacts = complete =>
                {
                    cacheProvider.Enqueue(batchContacts, batchIndex);
                    cacheProvider.Flush();

                    contactsPoster(batchContacts.ToList());
                    if (throttleSleep != null && complete == false)
                        Thread.Sleep(throttleSleep.Value);
                };

                // Posts the last partial page, if any, marked complete so no pause follows it.
                System.Action flush = () =>
                {
                    if (batchContacts.Count > 0)
                    {
                        postContacts(true);
                    }
                };

                // Example with pageSize 50: the 50th contact posts batch 0, empties the list and
                // moves batchIndex to 1. So 120 contacts give batches 0 and 1 of 50 here and batch
                // 2 of 20 from flush. A null item adds nothing.
                Action<ContactModel> collect = item =>
                {
                    if (item != null)
                    {
                        batchContacts.Add(item);
                    }
                    if (batchContacts.Count >= pageSize)
                    {
                        postContacts(false);
                        batchContacts.Clear();

                        batchIndex++;
                    }
                };


                // An address list belongs to the account when its section UID string equals the
                // account's.
                var accountAddressLists = addressLists
                    .Where(x => accountId == x.PropertyAccessor.BinaryToString(x.PropertyAccessor.GetProperty(PR_EMSMDB_SECTION_UID)))
                    .ToList();
                // Lists named "All Users" are preferred. Without one, the first list of the
                // account is used, or null when it has none, which the loop below skips.
                var allUsersLists = accountAddressLists.Where(x => x.Name == ALL_USERS_LIST_NAME).ToArray();
                if (allUsersLists.Length == 0)
                {
                    allUsersLists = new AddressList[] { accountAddressLists.FirstOrDefault() };
                }

                var errors = new List<object>();
                foreach (var allUsersList in allUsersLists)
                {
                    if (allUsersList != null && allUsersList.AddressEntries != null)
                    {
                        foreach (AddressEntry entry in allUsersList.AddressEntries)
                        {
                            Contact contact = null;
                            // Outlook contact entries are read from their ContactItem. Other
                            // entries are resolved through a recipient to an Exchange user.
                            if (entry.AddressEntryUserType == OlAddressEntryUserType.olOutlookContactAddressEntry)
                            {
                                var contactItem = entry.GetContact();
                                contact = new Contact(contactItem);
                                Marshal.ReleaseComObject(contactItem);
                            }
                            else
                            {
                                // Read before the lookup so error records can still describe the
                                // entry if resolving fails.
                                var address = entry.Address;
                                var userType = entry.AddressEntryUserType;
                                var entryName = entry.Name;
                                var entryType = entry.Type;

                                var recipient = _outlookApp.Session.GetRecipientFromID(entry.ID);
                                if (recipient != null)
                                {
                                    recipient.Resolve();
                                    try
                                    {
                                        ExchangeUser user = null;
                                        try
                                        {
                                            // A failure here is swallowed; user stays null and the
                                            // entry is recorded as an error below.
                                            user = recipient.AddressEntry.GetExchangeUser();
                                        }
                                        catch
                                        {

                                        }

                                        if (user != null)
                                        {
                                            contact = new Contact
                                            {
                                                email = user.PrimarySmtpAddress,
                                                id = user.ID,
                                                lastName = Cleanup(user.LastName),
                                                firstName = Cleanup(user.FirstName),
                                                displayName = Cleanup(user.Name)
                                            };

                                            if (!string.IsNullOrWhiteSpace(user.MobileTelephoneNumber))
                                            {
                                                contact.phoneNumberWithType.Add(new PhoneNumber(user.MobileTelephoneNumber, "mobilePhone"));
                                            }
                                            if (!string.IsNullOrWhiteSpace(user.BusinessTelephoneNumber))
                                            {
                                                contact.phoneNumberWithType.Add(new PhoneNumber(user.BusinessTelephoneNumber, "businessPhone"));
                                            }

                                            Marshal.ReleaseComObject(user);
                                            Marshal.ReleaseComObject(recipient);
                                        }
                                        else if (contact == null)
                                        {
                                            errors.Add(new { EntryName = entryName, EntryType = entryType, Address = address, UserType = userType });
                                            Marshal.ReleaseComObject(recipient);
                                        }
                                    }
                                    catch
                                    {
                                        errors.Add(new { EntryName = entryName, EntryType = entryType, Address = address, UserType = userType });
                                        Marshal.ReleaseComObject(recipient);
                                    }
                                }
                            }

                            // Contacts from either branch are mapped and passed to collect, which
                            // may post a full page.
                            if (contact != null)
                            {
                                collect(MapToContactModel(contact));
                            }

                            // Each entry's COM object is released once it has been read.
                            Marshal.ReleaseComObject(entry);
                        }
                    }
                }

                // The default Contacts folder is read only for the account owning the
                // session's current user, once after its address lists.
                if (accountId == currentUserAccountId)
                {
                    var defaultContactFolder = _outlookApp.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts) as Folder;
                    if (defaultContactFolder != null)
                    {
                        PopulateContacts(defaultContactFolder, collect);
                        Marshal.ReleaseComObject(defaultContactFolder);
                    }
                }

                // Sends the remaining contacts, then rewrites the sync time, so the stamp reflects
                // the last account read.
                flush();
                WriteLatestSyncUtcTime();

                Marshal.ReleaseComObject(account);

                if (errors.Count > 0)
                {
                    // All unresolved entries of the account are logged together as one compact
                    // JSON line.
                    Logger.Instance.Error("LoadContactsCore error occurred of users: ", errors.ToJson(Formatting.None));
                }
            }
            // Address lists are released only after the account loop, because every account
            // filters the same list.
            if (addressLists != null)
            {
                addressLists.ForEach(it => Marshal.ReleaseComObject(it));
            }
        }


        private void WriteLatestSyncUtcTime()
        {
            var syncFilePath = Path.Combine(_cacheRoot, LATEST_SYNC_FILE);
            var dateTime = DateTime.UtcNow;
            // The "s" format writes a sortable date and time without a time-zone marker.
            var strDateTime = dateTime.ToString("s");
            File.WriteAllText(syncFilePath, strDateTime, Encoding.UTF8);
        }
        public DateTime? GetLatestSyncUtcTime()
        {
            var syncFilePath = Path.Combine(_cacheRoot, LATEST_SYNC_FILE);
            if (File.Exists(syncFilePath))
            {
                var strDateTime = File.ReadAllText(syncFilePath, Encoding.UTF8);

                // A missing file, empty text or unparsable text all yield null. The parsed value
                // has no zone and is later treated as UTC.
                if (!string.IsNullOrWhiteSpace(strDateTime) && DateTime.TryParse(strDateTime, out var dateTime))
                {
                    return dateTime;
                }
            }

            return null;
        }
        public bool IsFreshReloadRequired()
        {
            var lastReload = GetLatestSyncUtcTime();
            if (lastReload == null)
            {
                // Never synced, so a reload is required.
                return true;
            }

            // Uses the configured reloadContactsInterval, falling back to the shared constant when
            // it is not set.
            var interval = _settings.PluginSettings.TryGetCustomSetting<TimeSpan?>(x => x.reloadContactsInterval, actions.Constants.ContactRefreshInterval);

            var timeFromLastReload = DateTime.UtcNow - lastReload.Value;
            // A negative age, meaning a sync time in the future, also forces a reload. Example
            // with a 1-day interval: last sync 30 hours ago gives true, 5 hours ago gives false.
            if (timeFromLastReload < TimeSpan.Zero || timeFromLastReload > interval.Value)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// A null name becomes an empty string so the contact fields are never null; an apostrophe
        /// is escaped with a backslash.
        /// </summary>
        private static string Cleanup(string name)
        {
            if (name == null) return "";
            if (name.IndexOf('\'') > -1)
                return name.Replace("\'", "\\'");
            return name;
        }


        private static void PopulateContacts(Folder folder, Action<ContactModel> postContact)
        {
            // Only folders whose default item type is contacts are read. Items that are not
            // contacts are skipped but still released.
            if (folder.DefaultItemType == OlItemType.olContactItem)
            {
                var items = folder.Items;
                foreach (var item in items)
                {
                    if (item is ContactItem)
                    {
                        var contact = new Contact((ContactItem)item);
                        // Contacts without a name are dropped.
                        if (contact.HasName())
                        {
                            postContact(MapToContactModel(contact));
                        }
                    }
                    Marshal.ReleaseComObject(item);
                }
                Marshal.ReleaseComObject(items);
            }
        }


        /// <summary>
        /// Copies Contact fields one to one; the avatar URL becomes PhotoDataUri and each typed
        /// phone becomes a ContactPhone.
        /// </summary>
        private static ContactModel MapToContactModel(Contact contact)
        {
            var map = new ContactModel
            {
                Id = contact.id,
                Uri = contact.uri,
                DisplayName = contact.displayName,
                Title = contact.title,
                EmailAddress = contact.email,
                FirstName = contact.firstName,
                LastName = contact.lastName,
                PhotoDataUri = contact.avatarUrl
            };

            foreach (var phone in contact.phoneNumberWithType)
            {
                map.PhoneNumbers.Add(new ContactPhone
                {
                    PhoneNumber = phone.Phone,
                    TypeName = phone.TypePhone
                });
            }

            return map;
        }

    }
}
