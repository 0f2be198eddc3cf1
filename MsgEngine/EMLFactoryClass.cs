/*
 * Creates EML readers from several kinds of input, and MessageClass keeps one static temporary
 * mail path. Each CreateInstance overload forwards its arguments to an EMLReader constructor. The
 * CreateParam overload chooses between rebuilding a reader from saved state and building one from
 * source and destination paths. In one case it returns null instead of a reader.
 */
using System;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.MailExaminerCommon;

namespace TORTEZA.MsgEngine
{
	internal class  MessageClass
	{
		
		/// <summary>
		/// Static, so every caller in the process shares one value; it stays null until something
		/// sets it.
		/// </summary>
		private static string tempMailPath;
		
		public static string TempMailPath
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return tempMailPath;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				tempMailPath = value;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public MessageClass()
		{
		}
	}
}
namespace TORTEZA.MsgEngine
{
    using TORTEZA.Reader;
    using TORTEZA.Reader.Reader2;
    using TORTEZA.MailExaminerCommon;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Runtime.CompilerServices;

    public class EMLFactoryClass : IReaderFactory2
    {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IReader CreateInstance(string p_strSourcePath, string p_strDestFolderPath, string p_strFileType, string p_strkey)
		{
			return new EMLReader(p_strSourcePath, p_strFileType, p_strDestFolderPath, p_strkey);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IReader CreateInstance(string p_strSourcePath, string p_strDestFolderPath, string p_strkey)
		{
			// Passes null as the file type, so this reader gets no type argument, unlike the
			// four-argument overload.
			return new EMLReader(p_strSourcePath, null, p_strDestFolderPath, p_strkey);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IReader CreateInstance(DeSerialiseParams p_objDeSerialiseParams, string p_strkey)
		{
			return new EMLReader(p_objDeSerialiseParams, p_strkey);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IReader2 CreateInstance(CreateParam p_objCreateInstanceParams, string p_strkey)
		{
			// A non-empty deserialise path takes precedence over everything else: the reader is
			// rebuilt from saved state, with source, destination and file type copied into
			// DeSerialiseParams.
			if (!(string.IsNullOrEmpty(p_objCreateInstanceParams.m_strDeSerialiseFilePath)))
			{
				return new EMLReader(new DeSerialiseParams()
				                     {
				                     	m_strDeserialiseFilePath = p_objCreateInstanceParams.m_strDeSerialiseFilePath, 
				                     	m_strSourcePath = p_objCreateInstanceParams.m_strSourcePath, 
				                     	m_strDestinationPath = p_objCreateInstanceParams.m_strDestinationPath, 
				                     	m_strType = p_objCreateInstanceParams.m_strFileType
				                     }, p_strkey);
			}
			else if (!(string.IsNullOrEmpty(p_objCreateInstanceParams.m_strFileType)) && !(p_objCreateInstanceParams.m_strFileType.Equals("Folder Explorer")))
			{
				// For a named type other than "Folder Explorer", both paths must be non-empty, or
				// null is returned and callers must handle it. An empty type or "Folder Explorer"
				// skips this check and constructs the reader from whatever paths were given.
				if (!(string.IsNullOrEmpty(p_objCreateInstanceParams.m_strSourcePath)) && !(string.IsNullOrEmpty(p_objCreateInstanceParams.m_strDestinationPath)))
				{
					return new EMLReader(p_objCreateInstanceParams.m_strSourcePath, p_objCreateInstanceParams.m_strFileType, p_objCreateInstanceParams.m_strDestinationPath, p_strkey);
				}
				else
					return null;
			}
			else
				return new EMLReader(p_objCreateInstanceParams.m_strSourcePath, p_objCreateInstanceParams.m_strFileType, p_objCreateInstanceParams.m_strDestinationPath, p_strkey);
		}
	} 
} 
