// Stand-in for Outlook's interop types (Microsoft.Office.Interop.Outlook): Outlook is a host
// program these machines lack. The interfaces carry only the members the add-in (004) and its
// Outlook logic (005) call, named as the interop names them; the classes beside them are a small
// in-memory Outlook that a start or a test fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2 }

    public enum OlDefaultFolders { olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10 }

    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olOutlookContactAddressEntry = 10 }

    public enum OlWindowState { olMaximizedWindow = 0, olMinimizedWindow = 1, olNormalWindow = 2 }

    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);

    public delegate void InspectorEvents_10_CloseEventHandler();

    public interface Application
    {
        Application Application { get; }
        string Version { get; }
        NameSpace Session { get; }
        NameSpace GetNamespace(string Type);
        dynamic CreateItem(OlItemType ItemType);
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        dynamic ActiveWindow();
        void Quit();
    }

    public interface NameSpace
    {
        Accounts Accounts { get; }
        AddressLists AddressLists { get; }
        Recipient CurrentUser { get; }
        Recipient GetRecipientFromID(string EntryID);
        Recipient CreateRecipient(string RecipientName);
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface Accounts : IEnumerable { int Count { get; } }

    public interface AddressLists : IEnumerable { int Count { get; } }

    public interface AddressEntries : IEnumerable { int Count { get; } }

    public interface Account
    {
        Recipient CurrentUser { get; }
        string UserName { get; }
        string DisplayName { get; }
    }

    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        string BinaryToString(object Value);
    }

    public interface Recipient
    {
        string EntryID { get; }
        string Name { get; }
        PropertyAccessor PropertyAccessor { get; }
        AddressEntry AddressEntry { get; }
        bool Resolve();
    }

    public interface AddressList
    {
        string Name { get; }
        PropertyAccessor PropertyAccessor { get; }
        AddressEntries AddressEntries { get; }
    }

    public interface AddressEntry
    {
        string ID { get; }
        string Name { get; }
        string Address { get; }
        string Type { get; }
        OlAddressEntryUserType AddressEntryUserType { get; }
        ContactItem GetContact();
        ExchangeUser GetExchangeUser();
        string GetFreeBusy(DateTime Start, int MinPerChar, object CompleteFormat);
    }

    public interface ExchangeUser
    {
        string ID { get; }
        string Name { get; }
        string FirstName { get; }
        string LastName { get; }
        string PrimarySmtpAddress { get; }
        string MobileTelephoneNumber { get; }
        string BusinessTelephoneNumber { get; }
    }

    public interface MAPIFolder
    {
        OlItemType DefaultItemType { get; }
        Items Items { get; }
    }

    public interface Folder : MAPIFolder
    {
    }

    public interface Items : IEnumerable
    {
        int Count { get; }
        void Sort(string Property, object Descending);
        Items Restrict(string Filter);
    }

    public interface Attachment
    {
        void SaveAsFile(string Path);
    }

    public interface Attachments : IEnumerable
    {
        Attachment this[object Index] { get; }
    }

    public interface ContactItem
    {
        string EntryID { get; }
        string FullName { get; }
        string FirstName { get; }
        string LastName { get; }
        string JobTitle { get; }
        string Email1Address { get; }
        string IMAddress { get; }
        string MobileTelephoneNumber { get; }
        string BusinessTelephoneNumber { get; }
        string HomeTelephoneNumber { get; }
        bool HasPicture { get; }
        Attachments Attachments { get; }
    }

    public interface MailItem
    {
        string Subject { get; set; }
        string To { get; set; }
        string SenderEmailAddress { get; }
        DateTime ReceivedTime { get; }
        Inspector GetInspector { get; }
        void Display(object Modal = null);
    }

    public interface RecurrencePattern
    {
    }

    public interface AppointmentItem
    {
        string Subject { get; set; }
        string Location { get; set; }
        string Body { get; set; }
        DateTime Start { get; set; }
        DateTime End { get; set; }
        DateTime StartUTC { get; set; }
        DateTime EndUTC { get; set; }
        bool IsRecurring { get; }
        Inspector GetInspector { get; }
        RecurrencePattern GetRecurrencePattern();
        void Display(object Modal = null);
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
    }

    public interface Explorer
    {
        Selection Selection { get; }
        void Activate();
    }

    public interface Selection : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public interface Inspector : InspectorEvents_10_Event
    {
        dynamic CurrentItem { get; }
        dynamic WordEditor { get; }
        OlWindowState WindowState { get; set; }
        void Activate();
    }

    /// <summary>
    /// A list that Outlook's collections stand on; the in-memory Outlook fills it.
    /// </summary>
    public class OutlookList<T> : List<T>, Accounts, AddressLists, AddressEntries, Items, Selection
    {
        public OutlookList()
        {
        }

        public OutlookList(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// Outlook's collections count from 1.
        /// </summary>
        object Selection.this[object Index] => this[Convert.ToInt32(Index) - 1];

        /// <summary>
        /// Sorts by a property named as "[Name]".
        /// </summary>
        public void Sort(string Property, object Descending)
        {
            // A property that no item has reads as null for every item, so the order stays as it
            // was, where Outlook raises an error for an unknown property.
            var name = Property.Trim('[', ']');
            var sorted = (Descending as bool? == true ? this.OrderByDescending(x => Read(x, name)) : this.OrderBy(x => Read(x, name))).ToList();
            Clear();
            AddRange(sorted);
        }

        /// <summary>
        /// Keeps the items a filter of the form "[Name]='value'" (joined by AND) holds for, in the
        /// order they have; '' stands for a quote in the value.
        /// </summary>
        public Items Restrict(string Filter)
        {
            // Only [Name]='value' terms are read; any other text in the filter is skipped, such as
            // OR, <, >, <> or functions, which Outlook applies or rejects. A filter with no such
            // term keeps every item, so "[Start] > '1/1/2000'" gives back the whole collection.
            var conditions = Regex.Matches(Filter, @"\[(\w+)\]\s*=\s*'((?:[^']|'')*)'").Cast<Match>()
                .Select(x => new { Name = x.Groups[1].Value, Value = x.Groups[2].Value.Replace("''", "'") })
                .ToList();
            return new OutlookList<T>(this.Where(item => conditions.All(c => string.Equals(Convert.ToString(Read(item, c.Name), CultureInfo.InvariantCulture), c.Value, StringComparison.OrdinalIgnoreCase))));
        }

        private static object Read(T item, string name)
        {
            return item?.GetType().GetProperty(name)?.GetValue(item);
        }
    }

    public class PropertyAccessorClass : PropertyAccessor
    {
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        /// <summary>
        /// A property that was never set gives null here, where Outlook's
        /// PropertyAccessor.GetProperty raises an error for a property it cannot find.
        /// </summary>
        public object GetProperty(string SchemaName) => Properties.TryGetValue(SchemaName, out var value) ? value : null;

        public string BinaryToString(object Value) => Value is byte[] bytes ? BitConverter.ToString(bytes).Replace("-", string.Empty) : null;
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            Explorer = new ExplorerClass();
        }

        public Application Application => this;

        public string Version { get; set; } = "16.0.0.0";

        public NameSpaceClass Namespace { get; } = new NameSpaceClass();

        public NameSpace Session => Namespace;

        public ExplorerClass Explorer { get; }

        /// <summary>
        /// The inspectors open now, the active one last.
        /// </summary>
        public List<InspectorClass> Inspectors { get; } = new List<InspectorClass>();

        public NameSpace GetNamespace(string Type) => Namespace;

        public dynamic CreateItem(OlItemType ItemType)
        {
            switch (ItemType)
            {
                case OlItemType.olMailItem:
                    return new MailItemClass(this);
                case OlItemType.olAppointmentItem:
                    return new AppointmentItemClass(this);
                // Any item type other than mail or appointment gives a contact item here, where
                // Outlook creates an item of the type asked for.
                default:
                    return new ContactItemClass();
            }
        }

        public Explorer ActiveExplorer() => Explorer;

        public Inspector ActiveInspector() => Inspectors.LastOrDefault();

        public dynamic ActiveWindow() => (object)ActiveInspector() ?? Explorer;

        /// <summary>
        /// Does nothing here, where Outlook would close the application.
        /// </summary>
        public void Quit()
        {
        }

        /// <summary>
        /// Opens an item in its own inspector window, which becomes the active one.
        /// </summary>
        public InspectorClass Open(object item, object wordEditor = null)
        {
            var inspector = new InspectorClass(this, item) { WordEditor = wordEditor };
            Inspectors.Add(inspector);
            return inspector;
        }
    }

    public class NameSpaceClass : NameSpace
    {
        public OutlookList<Account> AccountList { get; } = new OutlookList<Account>();

        public OutlookList<AddressList> AddressListList { get; } = new OutlookList<AddressList>();

        public Accounts Accounts => AccountList;

        public AddressLists AddressLists => AddressListList;

        public Recipient CurrentUser { get; set; }

        public FolderClass Inbox { get; } = new FolderClass(OlItemType.olMailItem);

        public FolderClass Contacts { get; } = new FolderClass(OlItemType.olContactItem);

        public FolderClass Calendar { get; } = new FolderClass(OlItemType.olAppointmentItem);

        /// <summary>
        /// Adds an account with its "All Users" address list; the first account added is the
        /// session's user.
        /// </summary>
        public AccountClass AddAccount(string displayName, string smtpAddress)
        {
            var sectionUid = Guid.NewGuid().ToByteArray();
            var user = new AddressEntryClass { Name = displayName, Address = smtpAddress, PrimarySmtpAddress = smtpAddress };
            var account = new AccountClass(new RecipientClass(user), smtpAddress, displayName);
            account.AllUsers.PropertyAccessorData.Properties[AccountClass.SectionUidProperty] = sectionUid;
            ((PropertyAccessorClass)account.CurrentUser.PropertyAccessor).Properties[AccountClass.SectionUidProperty] = sectionUid;
            AccountList.Add(account);
            AddressListList.Add(account.AllUsers);
            CurrentUser = CurrentUser ?? account.CurrentUser;
            return account;
        }

        public Recipient GetRecipientFromID(string EntryID)
        {
            var entry = AddressListList.SelectMany(x => ((AddressListClass)x).Entries).FirstOrDefault(x => x.ID == EntryID);
            return entry == null ? null : new RecipientClass(entry);
        }

        public Recipient CreateRecipient(string RecipientName)
        {
            var entry = AddressListList.SelectMany(x => ((AddressListClass)x).Entries)
                .FirstOrDefault(x => string.Equals(x.Address, RecipientName, StringComparison.OrdinalIgnoreCase));
            return new RecipientClass(entry ?? new AddressEntryClass { Name = RecipientName, Address = RecipientName });
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            switch (FolderType)
            {
                case OlDefaultFolders.olFolderInbox:
                    return Inbox;
                case OlDefaultFolders.olFolderContacts:
                    return Contacts;
                // Any folder other than the inbox or contacts gives the calendar here, where
                // Outlook returns the folder asked for.
                default:
                    return Calendar;
            }
        }
    }

    public class AccountClass : Account
    {
        public const string SectionUidProperty = "http://schemas.microsoft.com/mapi/proptag/0x3D150102";

        public AccountClass(Recipient currentUser, string userName, string displayName)
        {
            CurrentUser = currentUser;
            UserName = userName;
            DisplayName = displayName;
        }

        public Recipient CurrentUser { get; }

        public string UserName { get; }

        public string DisplayName { get; }

        public AddressListClass AllUsers { get; } = new AddressListClass { Name = "All Users" };
    }

    public class RecipientClass : Recipient
    {
        public RecipientClass(AddressEntry addressEntry)
        {
            AddressEntry = addressEntry;
        }

        public string EntryID => AddressEntry.ID;

        public string Name => AddressEntry.Name;

        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessorClass();

        public AddressEntry AddressEntry { get; }

        /// <summary>
        /// Always true here, even for a recipient that CreateRecipient made from an address no list
        /// holds, where Outlook returns false when the name cannot be resolved.
        /// </summary>
        public bool Resolve() => true;
    }

    public class AddressListClass : AddressList
    {
        public string Name { get; set; }

        public PropertyAccessorClass PropertyAccessorData { get; } = new PropertyAccessorClass();

        public PropertyAccessor PropertyAccessor => PropertyAccessorData;

        public OutlookList<AddressEntryClass> Entries { get; } = new OutlookList<AddressEntryClass>();

        public AddressEntries AddressEntries => Entries;
    }

    /// <summary>
    /// An address book entry: an Exchange user, or an Outlook contact when Contact is set.
    /// </summary>
    public class AddressEntryClass : AddressEntry, ExchangeUser
    {
        public string ID { get; set; } = Guid.NewGuid().ToString("N");
        public string Name { get; set; }
        public string Address { get; set; }
        public string Type { get; set; } = "EX";
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PrimarySmtpAddress { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public ContactItem Contact { get; set; }

        /// <summary>
        /// Outlook's free/busy digits from midnight of the day asked for, one an hour.
        /// </summary>
        public string FreeBusy { get; set; } = string.Empty;

        public OlAddressEntryUserType AddressEntryUserType => Contact != null ? OlAddressEntryUserType.olOutlookContactAddressEntry : OlAddressEntryUserType.olExchangeUserAddressEntry;

        public ContactItem GetContact() => Contact;

        public ExchangeUser GetExchangeUser() => Contact == null ? this : null;

        /// <summary>
        /// The hourly digits, each repeated for the slots of MinPerChar minutes in its hour.
        /// </summary>
        public string GetFreeBusy(DateTime Start, int MinPerChar, object CompleteFormat) => string.Concat(FreeBusy.Select(x => new string(x, 60 / MinPerChar)));
    }

    public class FolderClass : Folder
    {
        public FolderClass(OlItemType defaultItemType)
        {
            DefaultItemType = defaultItemType;
        }

        public OlItemType DefaultItemType { get; }

        public OutlookList<object> ItemList { get; } = new OutlookList<object>();

        /// <summary>
        /// A new collection over the folder's items at each call, as Outlook gives.
        /// </summary>
        public Items Items => new OutlookList<object>(ItemList);
    }

    public class AttachmentClass : Attachment
    {
        public byte[] Content { get; set; }

        public void SaveAsFile(string Path) => System.IO.File.WriteAllBytes(Path, Content);
    }

    public class AttachmentsClass : List<AttachmentClass>, Attachments
    {
        public Dictionary<string, AttachmentClass> ByName { get; } = new Dictionary<string, AttachmentClass>();

        public Attachment this[object Index] => Index is string name ? (Attachment)ByName[name] : base[Convert.ToInt32(Index) - 1];
    }

    public class ContactItemClass : ContactItem
    {
        public string EntryID { get; set; } = Guid.NewGuid().ToString("N");
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string JobTitle { get; set; }
        public string Email1Address { get; set; }
        public string IMAddress { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public bool HasPicture => AttachmentList.ByName.ContainsKey("ContactPicture.jpg");
        public AttachmentsClass AttachmentList { get; } = new AttachmentsClass();
        public Attachments Attachments => AttachmentList;
    }

    public class MailItemClass : MailItem
    {
        private readonly ApplicationClass _application;

        public MailItemClass(ApplicationClass application)
        {
            _application = application;
        }

        public string Subject { get; set; }
        public string To { get; set; }
        public string SenderEmailAddress { get; set; }
        public DateTime ReceivedTime { get; set; }

        /// <summary>
        /// The Word document of the item's body, as its inspector's WordEditor.
        /// </summary>
        public object WordEditor { get; set; }

        public Inspector GetInspector => new InspectorClass(_application, this) { WordEditor = WordEditor };

        public void Display(object Modal = null) => _application.Open(this, WordEditor);
    }

    public class AppointmentItemClass : AppointmentItem
    {
        private readonly ApplicationClass _application;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public AppointmentItemClass(ApplicationClass application)
        {
            _application = application;
        }

        public event ItemEvents_10_PropertyChangeEventHandler PropertyChange;

        public string Subject { get => Get<string>(nameof(Subject)); set => Set(nameof(Subject), value); }
        public string Location { get => Get<string>(nameof(Location)); set => Set(nameof(Location), value); }
        public string Body { get => Get<string>(nameof(Body)); set => Set(nameof(Body), value); }
        public DateTime Start { get => Get<DateTime>(nameof(Start)); set => Set(nameof(Start), value); }
        public DateTime End { get => Get<DateTime>(nameof(End)); set => Set(nameof(End), value); }
        public DateTime StartUTC { get => Start.ToUniversalTime(); set => Start = value.ToLocalTime(); }
        public DateTime EndUTC { get => End.ToUniversalTime(); set => End = value.ToLocalTime(); }
        public bool IsRecurring { get; private set; }
        public bool? DisplayedModal { get; private set; }

        public Inspector GetInspector => _application.Inspectors.FirstOrDefault(x => x.CurrentItem == this) ?? new InspectorClass(_application, this);

        public RecurrencePattern GetRecurrencePattern()
        {
            IsRecurring = true;
            return new RecurrencePatternClass();
        }

        public void Display(object Modal = null)
        {
            // The inspector is opened and the request for a modal window is only recorded, so the
            // call returns at once, where Outlook's modal Display returns only after the window
            // closes.
            DisplayedModal = Modal as bool? == true;
            _application.Open(this);
        }

        private T Get<T>(string name) => _values.TryGetValue(name, out var value) ? (T)value : default(T);

        private void Set(string name, object value)
        {
            _values[name] = value;
            PropertyChange?.Invoke(name);
        }
    }

    public class RecurrencePatternClass : RecurrencePattern
    {
    }

    public class ExplorerClass : Explorer
    {
        public OutlookList<object> SelectedItems { get; } = new OutlookList<object>();

        public Selection Selection => SelectedItems;

        /// <summary>
        /// Does nothing here, where Outlook brings the explorer window to the front.
        /// </summary>
        public void Activate()
        {
        }
    }

    public class InspectorClass : Inspector, GalsaRio.Infrastructure.Win32.IOleWindow
    {
        private readonly ApplicationClass _application;

        public InspectorClass(ApplicationClass application, object currentItem)
        {
            _application = application;
            CurrentItem = currentItem;
        }

        public event InspectorEvents_10_CloseEventHandler Close;

        public dynamic CurrentItem { get; }

        public dynamic WordEditor { get; set; }

        public OlWindowState WindowState { get; set; } = OlWindowState.olNormalWindow;

        /// <summary>
        /// Does nothing here, where Outlook brings the inspector window to the front.
        /// </summary>
        public void Activate()
        {
        }

        /// <summary>
        /// Always a zero handle here, where Outlook gives the inspector's real window handle.
        /// </summary>
        public void GetWindow(out IntPtr phwnd) => phwnd = IntPtr.Zero;

        public void ContextSensitiveHelp(bool fEnterMode)
        {
        }

        /// <summary>
        /// What the user's closing of the window does.
        /// </summary>
        public void CloseWindow()
        {
            _application.Inspectors.Remove(this);
            Close?.Invoke();
        }
    }
}
