/*
 * Serializable record that ties a messaging-items folder to two path strings and a
 * string-to-string mail map.
 */
using System;
using TORTEZA.SysMessagingItems;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace TORTEZA.MsgEngine
{
	[Serializable]
	internal class FolderEntry
	{
		public SysMessagingItems.Folder folder;

		public string FolderPath;

		public string folderEntryPath;

		public Dictionary<string, string> MailList;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FolderEntry()
		{
			folder = null;
			FolderPath = null;
			folderEntryPath = null;
			// Only the map is created here, so entries can be added straight away while the other
			// references stay null.
			MailList = new Dictionary<string, string>();
		}
	}
}
