// Stands in for Aspose.Email's Aspose.Email.Mail.MailAddress and MailAddressCollection (commercial; the layout
// MailManipulator names): the members that MailManipulator calls; addresses are parsed by MimeKit.
using System;
using System.Collections.Generic;
using MimeKit;
using Stubs;

namespace Aspose.Email.Mail
{
    /// <summary>
    /// One e-mail address with its display name.
    /// </summary>
    public class MailAddress
    {
        private readonly string m_strAddress;
        private readonly string m_strDisplayName;

        /// <summary>An address ("address" or "Name &lt;address&gt;"); FormatException when it is not one.</summary>
        public MailAddress(string p_strAddress) : this(p_strAddress, null, false)
        {
        }

        /// <summary>An address with a display name; FormatException when it is not one.</summary>
        public MailAddress(string p_strAddress, string p_strDisplayName) : this(p_strAddress, p_strDisplayName, false)
        {
        }

        /// <summary>An address; with p_bIgnoreValidation text that is no address is kept as it is.</summary>
        public MailAddress(string p_strAddress, bool p_bIgnoreValidation) : this(p_strAddress, null, p_bIgnoreValidation)
        {
        }

        /// <summary>An address with a display name; with p_bIgnoreValidation text that is no address is kept as it is.</summary>
        public MailAddress(string p_strAddress, string p_strDisplayName, bool p_bIgnoreValidation)
        {
            MailboxAddress objAddress;
            string strAddress = (p_strAddress ?? string.Empty).Trim();
            if (MailboxAddress.TryParse(strAddress, out objAddress))
            {
                m_strAddress = objAddress.Address;
                m_strDisplayName = string.IsNullOrEmpty(p_strDisplayName) ? objAddress.Name : p_strDisplayName.Trim();
            }
            else if (p_bIgnoreValidation)
            {
                m_strAddress = strAddress;
                m_strDisplayName = p_strDisplayName == null ? null : p_strDisplayName.Trim();
            }
            else
                throw new FormatException("Not an e-mail address: " + p_strAddress);
        }

        /// <summary>The address.</summary>
        public string Address { get { return m_strAddress; } }

        /// <summary>The display name, or null.</summary>
        public string DisplayName { get { return m_strDisplayName; } }

        /// <summary>
        /// The MimeKit mailbox; an address MimeKit refuses is kept as a name.
        /// </summary>
        internal MailboxAddress ToMailbox()
        {
            try
            {
                return new MailboxAddress(m_strDisplayName, m_strAddress);
            }
            catch (ParseException)
            {
                return new MailboxAddress(string.IsNullOrEmpty(m_strDisplayName) ? m_strAddress : m_strDisplayName, string.Empty);
            }
        }
    }

    /// <summary>
    /// A list of e-mail addresses.
    /// </summary>
    public class MailAddressCollection : List<MailAddress>
    {
        /// <summary>
        /// Adds the addresses of a text (several separated by commas or semicolons); FormatException when it holds none.
        /// </summary>
        public void Add(string p_strAddresses)
        {
            List<MailboxAddress> lstAddresses = MimeParts.ParseList(p_strAddresses);
            if (lstAddresses.Count == 0)
                throw new FormatException("Not an e-mail address: " + p_strAddresses);
            foreach (MailboxAddress objAddress in lstAddresses)
                Add(new MailAddress(objAddress.Address, objAddress.Name, true));
        }
    }
}
