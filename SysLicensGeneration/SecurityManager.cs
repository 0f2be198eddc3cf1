/*
 * Encrypts files in place and decrypts them into temporary copies with Rijndael, using one of two
 * byte keys set in the constructor. XML and parameter-XML files use key; license and parameter
 * files use Generalkey. Encryption writes to a sibling "_Temp" file, then deletes the source and
 * moves the temp file into its place. Decryption leaves the source untouched and writes plaintext
 * under a folder beside the executing assembly. That folder is "DecryptTemp" or
 * "DecryptTempParam", and the temp path is returned. Every method logs exceptions and returns
 * normally.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SysLicensGeneration
{
    public class SecurityManager
    {
        /// <summary>
        /// Key for the XML file pair; its bytes are also passed as the IV.
        /// </summary>
        byte[] key;
        /// <summary>
        /// Key for the license and parameter files, likewise doubling as the IV.
        /// </summary>
        byte[] Generalkey;


        /// <summary>
        /// The result is true even when an exception was logged, so it does not signal success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EncryptXMLFile(string p_FilePath)
        {
            try
            {

                int data;
                string p_UPSEnd = Path.GetFileNameWithoutExtension(p_FilePath);

                // For "C:\Data\config.xml" this gives "C:\Data\config_Temp.xml", beside the source
                // file.
                string m_strTempPath = Path.GetDirectoryName(p_FilePath) + "\\" + p_UPSEnd + "_Temp" + Path.GetExtension(p_FilePath);
                FileStream fin = new FileStream(m_strTempPath, FileMode.Create);

                RijndaelManaged rmc = new RijndaelManaged();
                // The same bytes serve as key and IV, so decryption must pass the same pair, as
                // DecryptXMLFile does.
                CryptoStream outStream = new CryptoStream(fin, rmc.CreateEncryptor(key, key), CryptoStreamMode.Write);

                FileStream fout = new FileStream(p_FilePath, FileMode.Open);

                while ((data = fout.ReadByte()) != -1)
                    outStream.WriteByte((byte)data);

                fout.Close();
                // Closing the CryptoStream writes the final padded block; without it the
                // ciphertext would be truncated and undecryptable.
                outStream.Close();
                fin.Close();

                // The source is only replaced after the temp file is complete; a failure earlier
                // leaves the original file in place.
                File.Delete(p_FilePath);
                File.Move(m_strTempPath, p_FilePath);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("SecurityManager", "EncrptFile", ex);
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string DecryptXMLFile(string p_FilePath)
        {
            string m_strTempFile = "";
            try
            {
                int data;
                FileStream fin = new FileStream(p_FilePath, FileMode.Open);

                RijndaelManaged rmc = new RijndaelManaged();
                CryptoStream outStream = new CryptoStream(fin, rmc.CreateDecryptor(key, key), CryptoStreamMode.Read);

                string p_UPSEnd = Path.GetFileNameWithoutExtension(p_FilePath);

                // For "config.xml" the plaintext lands in "<assembly
                // folder>\DecryptTemp\config_Temp.xml", so decrypting two files with the same name
                // overwrites the earlier copy.
                m_strTempFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                m_strTempFile = Path.Combine(m_strTempFile, "DecryptTemp");
                if (!Directory.Exists(m_strTempFile))
                    Directory.CreateDirectory(m_strTempFile);

                m_strTempFile = m_strTempFile + "\\" + p_UPSEnd + "_Temp" + Path.GetExtension(p_FilePath);

                FileStream fout = new FileStream(m_strTempFile, FileMode.Create);
                BinaryWriter bin = new BinaryWriter(fout);

                while ((data = outStream.ReadByte()) != -1)
                    bin.Write((byte)data);

                fout.Close();
                outStream.Close();
                fin.Close();

            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("SecurityManager", "DecryptFile", ex);
            }
            // Empty if opening the source failed; otherwise the temp path, which may hold partial
            // data if reading failed.
            return m_strTempFile;

        }

        /// <summary>
        /// Same in-place flow as EncryptXMLFile but with Generalkey; the path returned is the input
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string EncryptLicensFile(string p_FilePath)
        {
            try
            {

                int data;
                string p_UPSEnd = Path.GetFileNameWithoutExtension(p_FilePath);

                string m_strTempPath = Path.GetDirectoryName(p_FilePath) + "\\" + p_UPSEnd + "_Temp" + Path.GetExtension(p_FilePath);
                FileStream fin = new FileStream(m_strTempPath, FileMode.Create);

                RijndaelManaged rmc = new RijndaelManaged();
                CryptoStream outStream = new CryptoStream(fin, rmc.CreateEncryptor(Generalkey, Generalkey), CryptoStreamMode.Write);

                FileStream fout = new FileStream(p_FilePath, FileMode.Open);

                while ((data = fout.ReadByte()) != -1)
                    outStream.WriteByte((byte)data);

                fout.Close();
                // Close on the CryptoStream is what flushes the final block.
                outStream.Flush();
                outStream.Close();
                fin.Close();

                File.Delete(p_FilePath);
                File.Move(m_strTempPath, p_FilePath);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("SecurityManager", "EncryptOuterFile", ex);
            }

            return p_FilePath;
        }

        /// <summary>
        /// Counterpart of EncryptLicensFile, decrypting with Generalkey into the DecryptTemp
        /// folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string DecryptLicensFile(string p_FilePath)
        {
            string m_strTempFile = "";
            try
            {
                int data;
                FileStream fin = new FileStream(p_FilePath, FileMode.Open);

                RijndaelManaged rmc = new RijndaelManaged();
                CryptoStream outStream = new CryptoStream(fin, rmc.CreateDecryptor(Generalkey, Generalkey), CryptoStreamMode.Read);


                string p_UPSEnd = Path.GetFileNameWithoutExtension(p_FilePath);

                m_strTempFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                m_strTempFile = Path.Combine(m_strTempFile, "DecryptTemp");
                if (!Directory.Exists(m_strTempFile))
                    Directory.CreateDirectory(m_strTempFile);

                m_strTempFile = m_strTempFile + "\\" + p_UPSEnd + "_Temp" + Path.GetExtension(p_FilePath);

                FileStream fout = new FileStream(m_strTempFile, FileMode.Create);
                BinaryWriter bin = new BinaryWriter(fout);

                while ((data = outStream.ReadByte()) != -1)
                    bin.Write((byte)data);

                fout.Close();
                outStream.Close();
                fin.Close();


            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("SecurityManager", "DecryptLicensFile", ex);
            }
            return m_strTempFile;

        }


        /// <summary>
        /// Like DecryptLicensFile, but targets "DecryptTempParam" and empties that folder first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string DecryptParameterFile(string p_FilePath)
        {
            string m_strTempFile = "";
            try
            {
                int data;
                FileStream fin = new FileStream(p_FilePath, FileMode.Open);

                RijndaelManaged rmc = new RijndaelManaged();
                CryptoStream outStream = new CryptoStream(fin, rmc.CreateDecryptor(Generalkey, Generalkey), CryptoStreamMode.Read);


                string p_UPSEnd = Path.GetFileNameWithoutExtension(p_FilePath);

                m_strTempFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                m_strTempFile = Path.Combine(m_strTempFile, "DecryptTempParam");
                // Clearing first leaves only this file's plaintext in the folder; the folder is
                // then recreated below.
                DeleteDecrptFolder(m_strTempFile);

                if (!Directory.Exists(m_strTempFile))
                    Directory.CreateDirectory(m_strTempFile);

                m_strTempFile = m_strTempFile + "\\" + p_UPSEnd + "_Temp" + Path.GetExtension(p_FilePath);

                FileStream fout = new FileStream(m_strTempFile, FileMode.Create);
                BinaryWriter bin = new BinaryWriter(fout);

                while ((data = outStream.ReadByte()) != -1)
                    bin.Write((byte)data);

                fout.Close();
                outStream.Close();
                fin.Close();


            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("SecurityManager", "DecryptLicensFile", ex);
            }
            return m_strTempFile;

        }

        /// <summary>
        /// Decrypts with key into "DecryptTempParam" without clearing it, so files left by
        /// DecryptParameterFile remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string DecryptParamXMLFile(string p_FilePath)
        {
            string m_strTempFile = "";
            try
            {
                int data;
                FileStream fin = new FileStream(p_FilePath, FileMode.Open);

                RijndaelManaged rmc = new RijndaelManaged();
                CryptoStream outStream = new CryptoStream(fin, rmc.CreateDecryptor(key, key), CryptoStreamMode.Read);

                string p_UPSEnd = Path.GetFileNameWithoutExtension(p_FilePath);

                m_strTempFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                m_strTempFile = Path.Combine(m_strTempFile, "DecryptTempParam");
                if (!Directory.Exists(m_strTempFile))
                    Directory.CreateDirectory(m_strTempFile);

                m_strTempFile = m_strTempFile + "\\" + p_UPSEnd + "_Temp" + Path.GetExtension(p_FilePath);

                FileStream fout = new FileStream(m_strTempFile, FileMode.Create);
                BinaryWriter bin = new BinaryWriter(fout);

                while ((data = outStream.ReadByte()) != -1)
                    bin.Write((byte)data);

                fout.Close();
                outStream.Close();
                fin.Close();


            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("SecurityManager", "DecryptFile", ex);
            }
            return m_strTempFile;

        }

        /// <summary>
        /// Deletes each file separately so one locked file is logged and skipped rather than
        /// stopping the loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DeleteDecrptFolder(string f_strApplicationPath)
        {
            try
            {
                if (Directory.Exists(f_strApplicationPath))
                {
                    //Delete The File
                    string[] file = Directory.GetFiles(f_strApplicationPath);
                    for (int i = 0; i < file.Length; i++)
                    {
                        try
                        {
                            File.Delete(file[i]);

                        }
                        catch (Exception ex)
                        {
                            ExceptionLogger.LogError("LicenseDetails", "DeleteFile", ex);
                        }
                    }

                    //Delete The Folder
                    Directory.Delete(f_strApplicationPath);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError("LicenseDetails", "DeleteDecrptFolder", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SecurityManager()
        {

            // The ASCII bytes are used as both key and IV, so the byte count must be a valid
            // Rijndael key size and equal the default 128-bit block size for the IV.
            key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_");
            Generalkey = Encoding.ASCII.GetBytes("GENERAL_KEY_HERE");

        }


    }
}
