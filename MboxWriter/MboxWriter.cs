namespace TORTEZA.MboxWriter
{
    using TORTEZA.Writer;

    /// <summary>
    /// Base of the MBOX / Thunderbird writer; the export events and their Raise methods are IWriter's.
    /// It sits inside namespace TORTEZA.MboxWriter, whose name it shares, so that the writer's base name finds it.
    /// </summary>
    public abstract class MboxWriter : IWriter
    {
    }
}
