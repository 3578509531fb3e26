using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Web;
using System.Xml;

namespace Eldatix.TorvaNia.IdentityServer.Services.Saml
{
    /// <summary>
    /// A SAML 2.0 authentication request for the HTTP-Redirect binding, like Saml2LogoutRequest.
    /// </summary>
    public class Saml2AuthRequest
    {
        private readonly string _id;
        private readonly string _issueInstant;
        private readonly string _issuer;
        private readonly string _assertionConsumerServiceUrl;

        public Saml2AuthRequest(string entityId, string assertionConsumerServiceUrl)
        {
            _id = "_" + Guid.NewGuid().ToString();
            _issueInstant = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            _issuer = entityId;
            _assertionConsumerServiceUrl = assertionConsumerServiceUrl;
        }

        /// <summary>
        /// The customer's consumer URL with the sign-in's return URL as query parameter.
        /// </summary>
        public static string BuildConsumeUrl(string loginConsumerUrl, string returnUrl)
        {
            if (string.IsNullOrEmpty(returnUrl))
            {
                return loginConsumerUrl;
            }

            return loginConsumerUrl + (loginConsumerUrl.Contains('?') ? "&" : "?") + "returnUrl=" + HttpUtility.UrlEncode(returnUrl);
        }

        // get the URL for HTTP-REDIRECT binding
        public string GetRedirectUrl(string samlEndpoint, string relayState = null)
        {
            return Saml2Signature.SignRedirectUrl(samlEndpoint, GetRequest(), relayState);
        }

        // deflated and Base64-encoded AuthnRequest
        private string GetRequest()
        {
            using var sw = new StringWriter();
            using (XmlWriter xw = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                xw.WriteStartElement("samlp", "AuthnRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
                xw.WriteAttributeString("ID", _id);
                xw.WriteAttributeString("Version", "2.0");
                xw.WriteAttributeString("IssueInstant", _issueInstant);
                xw.WriteAttributeString("ProtocolBinding", "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST");
                xw.WriteAttributeString("AssertionConsumerServiceURL", _assertionConsumerServiceUrl);
                xw.WriteStartElement("saml", "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
                xw.WriteString(_issuer);
                xw.WriteEndElement();
                xw.WriteStartElement("samlp", "NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol");
                xw.WriteAttributeString("Format", "urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress");
                xw.WriteAttributeString("AllowCreate", "true");
                xw.WriteEndElement();
                xw.WriteEndElement();
            }

            var ms = new MemoryStream();
            using (var writer = new StreamWriter(new DeflateStream(ms, CompressionMode.Compress, true), new UTF8Encoding(false)))
            {
                writer.Write(sw.ToString());
            }

            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }
    }
}
