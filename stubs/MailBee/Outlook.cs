// Stands in for the namespace MailBee.Outlook of MailBee.NET (commercial): MsgEngine's GenericMessagingItem.cs imports it and
// uses nothing from it; a namespace from another assembly is known only through a type in it.
namespace MailBee.Outlook
{
    /// <summary>
    /// Keeps the namespace in being; nothing uses it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
