// Stands in for Windows' DPAPI provider of protected configuration sections (registered in .NET as
// "DataProtectionConfigurationProvider"), which Mono lacks. A section it protects stays readable as it is
// inside its EncryptedData element, so that the settings can be read and edited by hand.
namespace Stubs
{
    using System.Configuration;
    using System.Xml;

    /// <summary>
    /// Protected-configuration provider that keeps the protected section unencrypted in EncryptedData.
    /// </summary>
    public class DataProtectionConfigurationProvider : ProtectedConfigurationProvider
    {
        /// <summary>
        /// Gives back the section kept inside EncryptedData (Mono hands over the document, .NET the element).
        /// </summary>
        public override XmlNode Decrypt(XmlNode p_objEncryptedNode)
        {
            return p_objEncryptedNode.SelectSingleNode("descendant-or-self::EncryptedData/*");
        }

        /// <summary>
        /// Wraps the section in an EncryptedData element.
        /// </summary>
        public override XmlNode Encrypt(XmlNode p_objNode)
        {
            XmlDocument objDocument = new XmlDocument();
            XmlElement objEncrypted = objDocument.CreateElement("EncryptedData");
            objEncrypted.AppendChild(objDocument.ImportNode(p_objNode, true));
            return objEncrypted;
        }
    }
}
