/*
 * Maps an Outlook ContactItem to a plain contact object. It copies the id and name fields and
 * keeps only the non-blank mobile, business and home numbers. When the item has a picture and a
 * picture folder is set, it saves the picture to disk and embeds it as a base64 JPEG data URL.
 * ContactPictureLocalFolder is static, so it must be set before contacts are built for avatars to
 * be filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalsaRio.Infrastructure;
using Microsoft.Office.Interop.Outlook;

namespace GalsaRio.OutlookLogics.Models
{
    /// <summary>
    /// A contact as read from Outlook; field names follow the page's contact shape.
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// Where contact pictures are saved before they are handed on as data URLs.
        /// </summary>
        public static string ContactPictureLocalFolder { get; set; }

        public string id { get; set; }
        public string uri { get; set; }
        public string displayName { get; set; }
        public string title { get; set; }
        public string email { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string avatarUrl { get; set; }
        /// <summary>
        /// Starts empty rather than null, so AddPhone can always append and an item with no numbers
        /// yields an empty list.
        /// </summary>
        public List<PhoneNumber> phoneNumberWithType { get; set; } = new List<PhoneNumber>();

        public Contact()
        {
        }

        public Contact(ContactItem item)
        {
            id = item.EntryID;
            uri = item.IMAddress;
            displayName = item.FullName;
            title = item.JobTitle;
            email = item.Email1Address;
            firstName = item.FirstName;
            lastName = item.LastName;

            AddPhone(item.MobileTelephoneNumber, "mobilePhone");
            AddPhone(item.BusinessTelephoneNumber, "businessPhone");
            AddPhone(item.HomeTelephoneNumber, "homePhone");

            if (item.HasPicture && !string.IsNullOrWhiteSpace(ContactPictureLocalFolder))
            {
                // The file is named after the entry id, or a new GUID when there is none. The same
                // contact therefore writes over its earlier picture file.
                var picture = Path.Combine(ContactPictureLocalFolder.EnsureDirectory(), (id ?? Guid.NewGuid().ToString()).LegalFileName() + ".jpg");
                // Reads the attachment named ContactPicture.jpg. The saved file stays on disk
                // after its bytes are read.
                item.Attachments["ContactPicture.jpg"].SaveAsFile(picture);
                avatarUrl = "data:image/jpeg;base64," + Convert.ToBase64String(File.ReadAllBytes(picture));
            }
        }

        private void AddPhone(string phone, string type)
        {
            if (!string.IsNullOrWhiteSpace(phone))
            {
                phoneNumberWithType.Add(new PhoneNumber(phone, type));
            }
        }

        public bool HasName()
        {
            // True when any one of the three name fields has non-whitespace text; email and uri do
            // not count.
            return !string.IsNullOrWhiteSpace(displayName) || !string.IsNullOrWhiteSpace(firstName) || !string.IsNullOrWhiteSpace(lastName);
        }
    }

    public class PhoneNumber
    {
        public PhoneNumber(string phone, string typePhone)
        {
            Phone = phone;
            TypePhone = typePhone;
        }

        public string Phone { get; set; }

        public string TypePhone { get; set; }
    }
}
