/*
 * Internal class with no fields or behaviour beyond an empty parameterless constructor.
 */
using Aspose.Email.Mapi;
using Aspose.Email.Mail;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using MailBee.Outlook;
using MailBee.Mime;
using System.Runtime.CompilerServices;

namespace TORTEZA.MsgEngine
{
	internal class GenericMessagingItem
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public GenericMessagingItem()
		{
		}
	}

}
