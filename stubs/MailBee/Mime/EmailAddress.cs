// Stands in for MailBee.NET's MailBee.Mime.EmailAddress and EmailAddressCollection (commercial): the members that
// EMLReader and MailManipulator call; addresses are parsed by MimeKit.
using System.Collections.Generic;
using System.Linq;
using MimeKit;
using Stubs;

namespace MailBee.Mime
{
    /// <summary>
    /// One e-mail address with its display name.
    /// </summary>
    public class EmailAddress
    {
        private string m_strEmail;
        private string m_strDisplayName;

        /// <summary>
        /// An empty address.
        /// </summary>
        public EmailAddress()
        {
        }

        internal EmailAddress(MailboxAddress p_objAddress)
        {
            m_strEmail = p_objAddress.Address;
            m_strDisplayName = p_objAddress.Name;
        }

        /// <summary>The address.</summary>
        public string Email
        {
            get { return m_strEmail; }
            set { m_strEmail = value; }
        }

        /// <summary>The display name.</summary>
        public string DisplayName
        {
            get { return m_strDisplayName; }
            set { m_strDisplayName = value; }
        }

        /// <summary>
        /// "Name &lt;address&gt;" (set: parsed into name and address; text that is no address becomes the address).
        /// </summary>
        public string AsString
        {
            get { return string.IsNullOrEmpty(m_strDisplayName) ? (m_strEmail ?? string.Empty) : m_strDisplayName + " <" + m_strEmail + ">"; }
            set
            {
                MailboxAddress objAddress;
                if (MailboxAddress.TryParse(value ?? string.Empty, out objAddress))
                {
                    m_strEmail = objAddress.Address;
                    m_strDisplayName = objAddress.Name;
                }
                else
                    m_strEmail = value;
            }
        }

        /// <summary>
        /// The MimeKit mailbox, or null when there is neither address nor name or the address is not one.
        /// </summary>
        internal MailboxAddress ToMailbox()
        {
            if (string.IsNullOrEmpty(m_strEmail) && string.IsNullOrEmpty(m_strDisplayName))
                return null;
            try
            {
                return new MailboxAddress(m_strDisplayName, m_strEmail ?? string.Empty);
            }
            catch (ParseException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A list of e-mail addresses.
    /// </summary>
    public class EmailAddressCollection
    {
        private readonly List<EmailAddress> m_lstAddresses = new List<EmailAddress>();

        /// <summary>
        /// An empty list.
        /// </summary>
        public EmailAddressCollection()
        {
        }

        internal EmailAddressCollection(InternetAddressList p_objList)
        {
            m_lstAddresses.AddRange(p_objList.Mailboxes.Select(objAddress => new EmailAddress(objAddress)));
        }

        /// <summary>
        /// Adds the addresses of a text ("Name &lt;address&gt;" or address, several separated by commas or semicolons).
        /// </summary>
        public void Add(string p_strAddress)
        {
            m_lstAddresses.AddRange(MimeParts.ParseList(p_strAddress).Select(objAddress => new EmailAddress(objAddress)));
        }

        /// <summary>Number of addresses.</summary>
        public int Count { get { return m_lstAddresses.Count; } }

        /// <summary>The address at an index.</summary>
        public EmailAddress this[int p_iIndex] { get { return m_lstAddresses[p_iIndex]; } }

        /// <summary>
        /// The addresses as "Name &lt;address&gt;", comma separated.
        /// </summary>
        public override string ToString()
        {
            return string.Join(", ", m_lstAddresses.Select(objAddress => objAddress.AsString));
        }

        internal void CopyTo(InternetAddressList p_objList)
        {
            p_objList.Clear();
            p_objList.AddRange(m_lstAddresses.Select(objAddress => objAddress.ToMailbox()).Where(objMailbox => objMailbox != null));
        }
    }
}
