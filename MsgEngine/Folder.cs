/*
 * Serializable data holder for one mail folder: its name, absolute path, numeric ID, total and
 * unread counts, a default folder type and a list of mails, all exposed through property
 * accessors. Only Name and FolderID have setters; every other value is read-only from outside and
 * can only change through the class's own fields.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
namespace TORTEZA.MsgEngine
{
	[Serializable]
	public class Folder
	{
		private int m_TotalItems;
		private int m_UnreadItems;
		private int m_LastEmailIndex;
		private long m_FolderID = 0L;

		private string m_Name;

		private string m_AbsolutePath;

		/// <summary>
		/// Starts as the Outlook message class IPF.Note, and DefaultFolderType returns it unchanged
		/// because that property has no setter.
		/// </summary>
		private string m_defaultFolderType = "IPF.Note";

		private ArrayList m_allMails;

		public int TotalRecoverableEmails
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null mail list counts as zero instead of throwing, so callers can read this
				// before any list has been assigned.
				if (m_allMails != null)
					return m_allMails.Count;
				else
					return 0;
			}
		}

		public int TotalItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_TotalItems;
			}
		}

		public int UnreadItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_UnreadItems;
			}
		}

		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_Name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				m_Name = value;
			}
		}

		public string AbsolutePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_AbsolutePath;
			}
		}

		public string DefaultFolderType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_defaultFolderType;
			}
		}

		public long FolderID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_FolderID;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				m_FolderID = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Folder()
		{
		}
	}
}
