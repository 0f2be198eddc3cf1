/*
 * Builds demo license files for a product. GenerateXMlData writes a plain XML record of a demo
 * period under the product's name, and records its start and end on the instance. GenerateLicense
 * reads an existing file and wraps its bytes in a random envelope to make a ".Lic" file. The
 * envelope holds a small header at a random position that gives the payload length, and the
 * payload starts at a random position too. It relies on GenrateRandom, SelectRangeRandomNum and
 * Combine, and stores the chosen offset and boundary in static fields shared by every instance.
 */
namespace SysLicensGeneration
{
    using System;
    using System.IO;

    /// <summary>
    /// Used for generating demo license data and license files
    /// </summary>
    public class CreateXML
    {
        public string m_strMachineID = null;
        public string m_strProdctName = null;
        public string m_strDestPath = null;
        /// <summary>
        /// Backs StartDate. GenerateXMlData sets it to the local time at which it runs.
        /// </summary>
        public System.DateTime m_strInstalledDate;
        /// <summary>
        /// Backs ExpiryDate, which GenerateXMlData sets to the start time plus the demo days.
        /// </summary>
        public System.DateTime m_strExpiredDate;
        public int m_intDemoLimit;
        public int m_intRemaningExpiryday;
        /// <summary>
        /// Static, so every CreateXML instance shares it, and each GenerateLicense call overwrites
        /// it with the header position of the last file built (1 to 15).
        /// </summary>
        public static int f_intPayLoadOffset = 0;
        /// <summary>
        /// Static and shared like the offset: the envelope length before the payload (40 to 255)
        /// from the last GenerateLicense call.
        /// </summary>
        public static byte f_intRandNum;
        public System.DateTime StartDate
        {
            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get => m_strInstalledDate;

            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            set => m_strInstalledDate = value;
        }
        public System.DateTime ExpiryDate
        {
            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get => m_strExpiredDate;
            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            set => m_strExpiredDate = value;
        }
        public int RemainingExpiryday
        {
            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get => m_intRemaningExpiryday;
            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            set => m_intRemaningExpiryday = value;
        }

        /// <summary>
        /// Method to generate xml license
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public string GenerateXMlData (string p_strProductName, string p_DemoLimit, string p_strProductVer, string p_strDestinationPath)
        {
            string m_strDestpath = null;

            string m_xmlData = null;

            // The VERSION element is always "DEMO", while the caller's version string goes into
            // PRODUCTVERSION.
            string m_strProductVer = "DEMO";

            string m_strProductVerNumber = p_strProductVer;
            try
            {
                System.Guid Guidkey = System.Guid.NewGuid();

                DateTime CurrentTime = DateTime.Now;

                DateTime CurrentAddTime;

                StartDate = CurrentTime;

                // The demo limit is read as a whole number of days, so "30" gives a 30-day span.
                // Text that is not numeric or is outside the Int16 range throws here, and the
                // catch below logs it, so no file is written and null is returned.
                TimeSpan ts = new TimeSpan ((System.Convert.ToInt16 (p_DemoLimit)), 00, 00, 00);

                CurrentAddTime = StartDate.Add (ts);

                // Example: started at 10:00 with a limit of "30", the expiry is 10:00 thirty days
                // later. The XML below does not include this value, because ENDDATE, MACHINEID and
                // CHECKDATE are written empty.
                ExpiryDate = CurrentAddTime;

                // Creating license file
                m_xmlData = "<DATA>" + "<RESULT>" + "SUCESS" + "</RESULT>" +
                                  "<GUID>" + Guidkey.ToString ( ) + "</GUID>" +
                                  "<PRODUCTNAME>" + p_strProductName + "</PRODUCTNAME>" +
                      "<PRODUCTVERSION>" + m_strProductVerNumber + "</PRODUCTVERSION>" +
                                  "<STARTDATE>" + StartDate.ToString ( ) + "</STARTDATE>" +
                                  "<ENDDATE>" + "</ENDDATE>" +
                                  "<MACHINEID>" + "</MACHINEID>" +
                                  "<DEMOPERIOD>" + p_DemoLimit + "</DEMOPERIOD>" +
                                  "<VERSION>" + m_strProductVer + "</VERSION>" +
                                  "<BUSINESSLICENSE>" + "NO" + "</BUSINESSLICENSE>" +
                                  "<UNLIMITEDPERIOD>" + "NO" + "</UNLIMITEDPERIOD>" +
                                  "<PAINDINGDAY>" + p_DemoLimit + "</PAINDINGDAY>" +
                                  "<CHECKDATE>" + "</CHECKDATE>" + "</DATA>";

                m_strDestpath = p_strDestinationPath;

                // Joined with a literal backslash rather than Path.Combine, so the result is
                // Windows style, for example "C:\Out\Widget.xml" for the product "Widget".
                m_strDestpath = m_strDestpath + @"\" + p_strProductName + ".xml";

                StreamWriter objWriter = null;

                // false means overwrite, so an existing file of the same name is replaced.
                objWriter = new StreamWriter (m_strDestpath, false);

                objWriter.WriteLine (m_xmlData);

                objWriter.Close ( );
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("CreateXMl", "GenerateXMlData", objException);
            }

            // Null if the failure came before the path was built. Once the path is set, it is
            // returned even if the write then failed, because the catch only logs.
            return (m_strDestpath);
        }


        /// <summary>
        /// Create license file
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public string GenerateLicense (string p_EncreptedFilePath, string p_strDestLicPath, string p_ProductName)
        {
            // Output layout: the first f_intRandNum bytes are the random block with a header
            // written in at the offset, then the whole source file, then random bytes up to a
            // total of 256 plus the source length. The header is the boundary byte, a 0, the
            // four-byte source length in the machine's byte order, and another 0.
            string m_strDestFilePath = null;

            // byte array for destination file
            byte[] m_byteDesfile = null;

            // encrypted source file
            byte[] m_srcFile = null;

            // generate random byte array
            byte[] m_ByteRand = GenrateRandom ( );

            try
            {
                if (null != m_ByteRand)
                {
                    // GenrateRandom never returns a first byte divisible by 16, so the offset is 1
                    // to 15. For a first byte of 35 it is 3.
                    f_intPayLoadOffset = m_ByteRand [0] % 16;

                    // The boundary is at least 40, and the header ends no later than index 21
                    // (offset 15 plus 7 bytes), so the header always fits before the payload.
                    f_intRandNum = SelectRangeRandomNum ( );

                    m_byteDesfile = new byte [f_intRandNum];

                    int i = 0; int j = 0;

                    // The bytes before the header are copied from the random block at the same
                    // indices.
                    for (j = 0; j < f_intPayLoadOffset; j++, i++)
                    {
                        m_byteDesfile [i] = m_ByteRand [j];
                    }

                    // With offset 3 and boundary 100: bytes 0 to 2 are random, byte 3 is 100, byte
                    // 4 is 0, bytes 5 to 8 hold the length, byte 9 is 0, and bytes 10 to 99 are
                    // random.
                    m_byteDesfile [i++] = f_intRandNum;

                    m_byteDesfile [i++] = 0;

                    byte[] header = new byte[4];

                    // If the source file is missing, the length stays four zero bytes and
                    // m_srcFile stays null. Combine then throws, the outer catch logs it, no file
                    // is written and null is returned.
                    if (System.IO.File.Exists (p_EncreptedFilePath))
                    {
                        // Load the source file as bytes
                        m_srcFile = System.IO.File.ReadAllBytes (p_EncreptedFilePath);

                        int srcLen = m_srcFile.Length;

                        header = BitConverter.GetBytes (srcLen);
                    }

                    if (header != null)
                    {
                        for (int k = 0; k < header.Length; k++)
                        {
                            m_byteDesfile [i++] = header [k];
                        }

                        m_byteDesfile [i++] = 0;

                        // k starts at the current index i, so these filler bytes keep their
                        // original positions from the random block.
                        for (int k = i; k < f_intRandNum; k++)
                        {
                            m_byteDesfile [i++] = m_ByteRand [k];
                        }
                    }

                    // The bytes of the random block from the boundary up to index 255 become the
                    // trailer. With a boundary of 100, that is 156 bytes.
                    byte[] result = new byte[256 - f_intRandNum];

                    for (int k = f_intRandNum, m = 0; k < 256; k++)
                    {
                        try
                        {
                            result [m] = m_ByteRand [k];
                        }

                        catch (Exception objException)
                        {
                            ExceptionLogger.LogError ("CreateXML", "GenerateLicenFile",
                                 objException);
                        }
                        m++;
                    }

                    // Combine all arrays
                    byte[] a1 = Combine (m_byteDesfile, m_srcFile, result);

                    m_strDestFilePath = Path.Combine (p_strDestLicPath,
                        p_ProductName + ".Lic").Trim ( );

                    // File.Delete does nothing when the file is absent, so this works for the
                    // first write and for replacements alike.
                    System.IO.File.Delete (m_strDestFilePath);

                    System.IO.File.WriteAllBytes (m_strDestFilePath, a1);
                }
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("CreateXML", "CreateDemoLicens", objException);
            }

            // Null whenever an exception happened before the path was built, including when the
            // source file is missing.
            return (m_strDestFilePath);
        }


        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public byte SelectRandomNum (byte[] p_byteArray, int p_intPost)
        {
            // Returns the byte at p_intPost. If the array is null or the index is out of range,
            // the exception is logged and 0 is returned.
            byte m_byte = new byte ( );

            try
            {
                m_byte = p_byteArray [p_intPost];
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("CreateXML", "SelectRandomNum", objException);
            }

            return (m_byte);
        }

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public byte SelectRangeRandomNum ()
        {
            int intResult;

            byte Bresult = new byte ( );

            try
            {
                // select random range between 40 and 256

                System.Random m_Random = new Random ( );

                // The upper bound of Next is exclusive, so the value is 40 to 255 and the byte
                // conversion cannot overflow.
                intResult = m_Random.Next (40, 256);

                if (!(null == m_Random))
                    Bresult = System.Convert.ToByte (intResult);
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("CreateXML", "SelectRangeRandomNum", objException);
            }

            return (Bresult);
        }

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private byte[] Combine (byte[] a1, byte[] a2, byte[] a3)
        {

            // Concatenates a1, a2 and a3 in that order. Any null argument throws before the
            // copies, and the exception goes to the caller.
            byte[] result = new byte[a1.Length + a2.Length + a3.Length];
            try
            {
                System.Array.Copy (a1, 0, result, 0, a1.Length);

                System.Array.Copy (a2, 0, result, a1.Length, a2.Length);

                System.Array.Copy (a3, 0, result, a1.Length + a2.Length, a3.Length);
            }

            catch (Exception)
            {
                throw;
            }

            return (result);
        }

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private byte[] GenrateRandom ()
        {
            System.Random m_random;


            // Always 256 bytes, which is why callers can index up to 255.
            byte[] byteResult = new byte[256];

            try
            {
                m_random = new System.Random ( );

                m_random.NextBytes (byteResult);

                // Draws again whenever the first byte is a multiple of 16, such as 32, so that the
                // offset taken from it is never 0. This happens on about one draw in sixteen.
                if (byteResult [0] % 16 == 0)
                {
                    return (GenrateRandom ( ));
                }
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("CreateXML", "GenrateRandom", objException);
            }

            return (byteResult);
        }
    }
}
