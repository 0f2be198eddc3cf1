/*
 * Hands out MBOXReader instances for the two path-based creation calls; the deserialising and
 * IReader2 calls are not supported and throw.
 */
using System;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;

namespace TORTEZA.MsgEngine
{
    /// <summary>
    /// Creates the readers of MBOX files, as EMLFactoryClass does for EML files.
    /// </summary>
    public class MBOXFactoryClass : IReaderFactory2
    {
        /// <summary>
        /// The file-type argument is ignored; both path overloads build the same reader over the
        /// source file and temp folder.
        /// </summary>
        public override IReader CreateInstance(string p_strSourcePath, string p_strDestFolderPath, string p_strFileType, string p_strkey)
        {
            return new MBOXReader(p_strSourcePath, p_strDestFolderPath, p_strkey);
        }

        public override IReader CreateInstance(string p_strSourcePath, string p_strDestFolderPath, string p_strkey)
        {
            return new MBOXReader(p_strSourcePath, p_strDestFolderPath, p_strkey);
        }

        /// <summary>
        /// Only the path overloads can be used with this factory.
        /// </summary>
        public override IReader CreateInstance(DeSerialiseParams p_objDeSerialiseParams, string p_strkey)
        {
            throw new NotSupportedException();
        }

        public override IReader2 CreateInstance(CreateParam p_objCreateInstanceParams, string p_strkey)
        {
            throw new NotSupportedException();
        }
    }
}
