/*
 * Builds a ".prop" parameter file next to the running program, named after the entry assembly. It
 * reads a given file and wraps its bytes in the same random envelope that
 * CreateXML.GenerateLicense uses: random bytes, a header at an offset of 1 to 15, then the payload
 * after a random boundary, then random trailer bytes. It keeps its own static offset and boundary
 * fields, separate from CreateXML's.
 */
namespace SysLicensGeneration
{
    using System;
    using System.IO;

    using System.Reflection;

    public class Parameter
    {
        /// <summary>
        /// Shared across all Parameter instances and overwritten by each GenerateParameterFile
        /// call. The value is 1 to 15.
        /// </summary>
        public static int f_intPayLoadOffset = 0;
        /// <summary>
        /// The boundary (40 to 255) where the payload starts in the last file built.
        /// </summary>
        public static byte f_intRandNum;

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public string GenerateParameterFile (string p_EncreptedFilePath)
        {
            // Stays null unless the whole envelope was built. A missing source file makes Combine
            // throw, and that is caught and logged below.
            string m_strDestFilePath = null;

            byte[] m_byteDesfile = null;
            byte[] m_srcFile = null;

            // generate random byte array
            byte[] m_ByteRand = GenrateRandom ( );

            // The output goes to the directory that holds the entry assembly, not to a path the
            // caller passes.
            string m_strAppPath = System.IO.Path.GetDirectoryName
                (System.Reflection.Assembly.GetEntryAssembly ( ).Location);

            // The name comes from the entry assembly's CodeBase without its extension. An entry
            // assembly named Tool.exe gives "Tool.prop".
            string m_strFileName = System.IO.Path.GetFileNameWithoutExtension
                        (System.Reflection.Assembly.GetEntryAssembly ( ).CodeBase);

            try
            {
                if (null != m_ByteRand)
                {
                    // Because of the retry in GenrateRandom this is never 0, so at least one
                    // random byte comes before the header.
                    f_intPayLoadOffset = m_ByteRand [0] % 16;

                    f_intRandNum = SelectRangeRandomNum ( );

                    m_byteDesfile = new byte [f_intRandNum];

                    int i = 0; int j = 0;

                    for (j = 0; j < f_intPayLoadOffset; j++, i++)
                    {
                        m_byteDesfile [i] = m_ByteRand [j];
                    }

                    // The header at the offset is the boundary, a 0, the four-byte length, then a
                    // 0 at offset plus 6. This is at most index 21, which is below the minimum
                    // boundary of 40.
                    m_byteDesfile [i++] = f_intRandNum;

                    m_byteDesfile [i++] = 0;

                    byte[] header = new byte[4];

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

                        // Fills the rest of the block up to the boundary with random bytes taken
                        // from the same indices.
                        for (int k = i; k < f_intRandNum; k++)
                        {
                            m_byteDesfile [i++] = m_ByteRand [k];
                        }
                    }

                    // The trailer is the random bytes from the boundary to index 255, so the file
                    // totals 256 plus the source length.
                    byte[] result = new byte[256 - f_intRandNum];

                    for (int k = f_intRandNum, m = 0; k < 256; k++)
                    {
                        try
                        {
                            result [m] = m_ByteRand [k];
                        }

                        catch (Exception objException)
                        {
                            ExceptionLogger.LogError ("Parameter", "GenerateLicenFile",
                                 objException);
                        }
                        m++;
                    }

                    // Combine all arrays
                    byte[] a1 = Combine (m_byteDesfile, m_srcFile, result);

                    m_strDestFilePath = Path.Combine (m_strAppPath,
                        m_strFileName + ".prop").Trim ( );

                    // Clears any earlier file of that name before writing.
                    System.IO.File.Delete (m_strDestFilePath);

                    System.IO.File.WriteAllBytes (m_strDestFilePath, a1);
                }
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("Parameter", "CreateDemoLicens", objException);
            }

            return (m_strDestFilePath);
        }


        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public byte SelectRandomNum (byte[] p_byteArray, int p_intPost)
        {
            // Returns the byte at p_intPost, or 0 after logging if the index or array is invalid.
            byte m_byte = new byte ( );

            try
            {
                m_byte = p_byteArray [p_intPost];
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("Parameter", "SelectRandomNum", objException);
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

                // The upper bound is exclusive, so the result is 40 to 255 and fits in a byte.
                intResult = m_Random.Next (40, 256);

                if (!(null == m_Random))
                    Bresult = System.Convert.ToByte (intResult);
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("Parameter", "SelectRangeRandomNum", objException);
            }

            return (Bresult);
        }

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private byte[] Combine (byte[] a1, byte[] a2, byte[] a3)
        {

            // Concatenates the three arrays in order and rethrows if any of them is null.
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


            byte[] byteResult = new byte[256];

            try
            {
                // Seeded from a new GUID's hash code instead of the default seed, so calls made in
                // quick succession get different sequences.
                m_random = new System.Random (Guid.NewGuid ( ).GetHashCode ( ));

                m_random.NextBytes (byteResult);

                // Draws again until the first byte is not a multiple of 16, which keeps the offset
                // in the range 1 to 15.
                if (byteResult [0] % 16 == 0)
                {
                    return (GenrateRandom ( ));
                }
            }

            catch (Exception objException)
            {
                ExceptionLogger.LogError ("Parameter", "GenrateRandom", objException);
            }

            return (byteResult);
        }
    }
}
