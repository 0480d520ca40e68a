// An example host for the add-in: it does Office's part and no more. It fills the stand-in
// Outlook, loads the add-in as Office's add-in runtime does, hands Office's ribbon to it, and runs
// the message loop until its window is closed.
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;

namespace OutlookHost
{
    public static class Program
    {
        public static readonly string[] RibbonIds =
        {
            "Microsoft.Outlook.Explorer",
            "Microsoft.Outlook.Mail.Compose",
            "Microsoft.Outlook.Mail.Read",
            "Microsoft.Outlook.Appointment",
            "Microsoft.Outlook.Task"
        };

        private class Services : IServiceProvider
        {
            private readonly ApplicationClass _outlook;

            public Services(ApplicationClass outlook)
            {
                _outlook = outlook;
            }

            public object GetService(Type serviceType) => serviceType == typeof(Microsoft.Office.Interop.Outlook.Application) ? _outlook : null;
        }

        /// <summary>
        /// One account with a few contacts in its address list and in the contacts folder.
        /// </summary>
        public static ApplicationClass CreateOutlook()
        {
            var outlook = new ApplicationClass();
            var account = outlook.Namespace.AddAccount("Ann Lee", "ann.lee@example.com");
            account.AllUsers.Entries.Add(new AddressEntryClass { Name = "Bob Stone", FirstName = "Bob", LastName = "Stone", Address = "bob.stone@example.com", PrimarySmtpAddress = "bob.stone@example.com", BusinessTelephoneNumber = "+1 555 0100" });
            account.AllUsers.Entries.Add(new AddressEntryClass { Name = "Cara Diaz", FirstName = "Cara", LastName = "Diaz", Address = "cara.diaz@example.com", PrimarySmtpAddress = "cara.diaz@example.com", MobileTelephoneNumber = "+1 555 0101" });
            outlook.Namespace.Contacts.ItemList.Add(new ContactItemClass { FullName = "Dan Wu", FirstName = "Dan", LastName = "Wu", Email1Address = "dan.wu@example.com", MobileTelephoneNumber = "+1 555 0102" });
            return outlook;
        }

        /// <summary>
        /// Creates the add-in as the runtime does and runs its start-up; then Office asks the ribbon
        /// object for each ribbon's XML and loads the ribbon.
        /// </summary>
        public static GalsaRio.ThisAddIn LoadAddIn(ApplicationClass outlook, IRibbonUI ribbonUI, Action<string, string> ribbonXml = null)
        {
            var addIn = new GalsaRio.ThisAddIn(new Factory(), new Services(outlook));
            addIn.Load();
            var ribbon = addIn.GetRibbonExtensibility();
            foreach (var ribbonId in RibbonIds)
            {
                ribbonXml?.Invoke(ribbonId, ribbon.GetCustomUI(ribbonId));
            }

            ribbon.GetType().GetMethod("Ribbon_Load").Invoke(ribbon, new object[] { ribbonUI });
            return addIn;
        }

        [STAThread]
        public static void Main()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            using (var window = new Form { Text = "Outlook (stand-in)", Width = 800, Height = 600 })
            {
                var addIn = LoadAddIn(CreateOutlook(), new RibbonUIClass(), (id, xml) => Console.WriteLine($"{id}: {xml?.Length ?? 0} characters of ribbon XML"));
                window.FormClosed += (s, e) => addIn.Unload();
                System.Windows.Forms.Application.Run(window);
            }
        }
    }
}
