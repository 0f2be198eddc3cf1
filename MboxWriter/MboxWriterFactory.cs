/*
 * Factory that produces mbox writers, passing the caller's creation parameters straight into a new
 * MboxWriterExecution.
 */
using System.Runtime.CompilerServices;
using TORTEZA.Writer.SysWriterCommon;
using TORTEZA.Writer;

namespace TORTEZA.MboxWriter
{
    public class MboxWriterFactory : IWriterFactory
    {
        #region IWriterFactory Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IWriter CreateInstance(CreateWriterParams p_objCreateParam)
        {
            // Each call returns a fresh instance, and none is cached.
            return new MboxWriterExecution(p_objCreateParam);
        }
        #endregion
    }
}
