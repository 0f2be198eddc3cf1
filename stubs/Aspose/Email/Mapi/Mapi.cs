// Stands in for Aspose.Email's Aspose.Email.Mapi namespace (commercial; the layout EMLReader names): EMLReader names
// MapiMessage, MapiAttachment, BodyContentType and MapiPropertyTag only in code that nothing calls (setMailProperty,
// IsInlineAttachment), so these are the Aspose.Email.Outlook stand-ins under the names EMLReader uses.
namespace Aspose.Email.Mapi
{
    /// <summary>
    /// The kind of a message body.
    /// </summary>
    public enum BodyContentType
    {
        /// <summary>Plain text.</summary>
        PlainText,
        /// <summary>HTML.</summary>
        Html,
        /// <summary>RTF.</summary>
        Rtf
    }

    /// <summary>
    /// MAPI property tags of attachments (those of Aspose.Email.Outlook.MapiPropertyTag).
    /// </summary>
    public class MapiPropertyTag : Outlook.MapiPropertyTag
    {
    }

    /// <summary>
    /// One attachment of an Outlook message (Aspose.Email.Outlook.MapiAttachment).
    /// </summary>
    public class MapiAttachment : Outlook.MapiAttachment
    {
    }

    /// <summary>
    /// One Outlook message (Aspose.Email.Outlook.MapiMessage) with the body kind under this namespace's name.
    /// </summary>
    public class MapiMessage : Outlook.MapiMessage
    {
        /// <summary>Which body the message has.</summary>
        public new BodyContentType BodyType
        {
            get { return (BodyContentType)base.BodyType; }
        }
    }
}
