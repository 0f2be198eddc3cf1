/*
 * Extracts a payload embedded in the .Lic file found in the DecryptTemp folder beside the assembly
 * and writes it to Demo.xml in that folder. That file is then passed to
 * SecurityManager.DecryptXMLFile, and the string that call returns is returned. A preceding
 * DecryptLicensFile call is expected to have left the .Lic file there, as LicenseDetails arranges.
 * Any failure is logged and returns null.
 */
using System;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace SysLicensGeneration
{
    public class XMLDetails
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadXMLData()
        {
            string strPath = null;
            string strTemp = null;
            string str = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            int len = 0;
            byte[] lenBytes = null;
            byte[] buffer = null;
            try
            {
                string strDecryptTemp = str + @"\DecryptTemp";
                string[] strLicenFiles = Directory.GetFiles(strDecryptTemp, "*.Lic", SearchOption.TopDirectoryOnly);
                if (strLicenFiles.Length > 0)
                {
                    for (int i = 0; i < strLicenFiles.Length; i++)
                    {
                        // With several .Lic files, strPath ends on the last one GetFiles lists.
                        // With none, it stays null, File.Exists returns false and the method
                        // returns null.
                        strPath = strLicenFiles[i];
                    }
                }
                if (File.Exists(strPath))
                {
                    byte[] enbuffer = File.ReadAllBytes(strPath);
                    lenBytes = new byte[4];
                    if (null != enbuffer)
                    {
                        // The first byte mod 16 picks a header position k from 0 to 15. For
                        // example, a first byte of 35 gives k = 3. The byte at k is the payload's
                        // start offset, so the payload starts within the first 256 bytes, and the
                        // byte at k+1 must be 0.
                        int k = enbuffer[0] % 16;
                        int index = enbuffer[k];
                        int kl = enbuffer[k];
                        int Locationstatus = enbuffer[k + 1];
                        if (Locationstatus == 0)
                        {
                            int j = k + 2;
                            for (int m = 0; m < lenBytes.Length; m++)
                            {
                                lenBytes[m] = enbuffer[j++];
                            }
                            // The four bytes after the status form the payload length through
                            // BitConverter. They are used only when the byte after them is 0;
                            // otherwise len stays 0 and an empty buffer is written.
                            if (enbuffer[j] == 0)
                            {
                                len = System.BitConverter.ToInt32(lenBytes, 0);
                            }
                            buffer = new byte[len];
                            // Copies len bytes starting at the offset. A read past the end is
                            // logged byte by byte and leaves that byte as 0, so a short file gives
                            // a zero-padded buffer.
                            for (int master = index, slave = 0; master < index + len; master++)
                            {
                                try
                                {
                                    buffer[slave] = (Byte)enbuffer[master];
                                }
                                catch (Exception ex)
                                {
                                    ExceptionLogger.LogError("ReadData", "ExtractValue", ex);
                                }
                                slave++;
                            }
                        }
                        string newCopiedLicensePath = str + @"\DecryptTemp\Demo.xml";
                        // When the status byte is not 0, buffer is still null here. The write then
                        // throws into the outer catch and null is returned.
                        File.WriteAllBytes(newCopiedLicensePath, buffer);

                        SecurityManager m_objSecurityMgr = new SecurityManager();
                        strTemp = m_objSecurityMgr.DecryptXMLFile(newCopiedLicensePath);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("ReadData::", "ExtractValue", ex);
            }
            return strTemp;
        }
    }
}
