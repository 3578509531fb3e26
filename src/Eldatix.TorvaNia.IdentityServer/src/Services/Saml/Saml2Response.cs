using System;
using System.Text;
using System.Xml;

namespace Eldatix.TorvaNia.IdentityServer.Services.Saml
{
    /// <summary>
    /// A SAML 2.0 response posted to the login callback (HTTP-POST binding, Base64).
    /// </summary>
    public class Saml2Response
    {
        private readonly XmlDocument _xml;
        private readonly XmlNamespaceManager _namespaceManager;

        public Saml2Response(string response)
        {
            _xml = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            _xml.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(response)));
            _namespaceManager = new XmlNamespaceManager(_xml.NameTable);
            _namespaceManager.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
            _namespaceManager.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
        }

        /// <summary>
        /// Signed with the customer's certificate, successful, and not expired.
        /// </summary>
        public bool IsValid(string certificateThumbprint)
        {
            var status = _xml.SelectSingleNode("/samlp:Response/samlp:Status/samlp:StatusCode", _namespaceManager)?.Attributes?["Value"]?.Value;
            var notOnOrAfter = _xml.SelectSingleNode("//saml:Assertion/saml:Conditions", _namespaceManager)?.Attributes?["NotOnOrAfter"]?.Value;

            return Saml2Signature.IsValid(_xml, certificateThumbprint)
                && status?.EndsWith(":status:Success", StringComparison.Ordinal) == true
                && (notOnOrAfter == null || DateTime.Parse(notOnOrAfter, null, System.Globalization.DateTimeStyles.AdjustToUniversal) > DateTime.UtcNow);
        }

        public string GetNameID()
        {
            return _xml.SelectSingleNode("//saml:Assertion/saml:Subject/saml:NameID", _namespaceManager)?.InnerText;
        }

        /// <summary>
        /// The user's object id at the identity provider (Azure AD's objectidentifier attribute).
        /// </summary>
        public string GetObjectID()
        {
            return _xml.SelectSingleNode("//saml:Attribute[@Name='http://schemas.microsoft.com/identity/claims/objectidentifier']/saml:AttributeValue", _namespaceManager)?.InnerText;
        }
    }
}
