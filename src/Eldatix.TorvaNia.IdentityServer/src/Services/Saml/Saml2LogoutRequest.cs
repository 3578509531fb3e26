/*
 * Builds a SAML 2.0 LogoutRequest for the HTTP-Redirect binding. The constructor fixes the request
 * ID, issue time, issuer and NameID. GetRequest writes these as XML without a declaration, then
 * deflates and Base64-encodes it. GetRedirectUrl passes that string, the endpoint and the relay
 * state to Saml2Signature.SignRedirectUrl. The ID and timestamp are set once, so repeated calls on
 * one instance produce the same request.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Eldatix.TorvaNia.IdentityServer.Services.Saml
{
    public class Saml2LogoutRequest
    {
        public string _id;
        public string _nameId;
        private string _issue_instant;
        private string _issuer;

        public Saml2LogoutRequest(string entityId, string nameId)
        {
            // The underscore prefix keeps the ID a valid XML ID, which may not start with a digit
            // as a GUID can.
            _id = "_" + Guid.NewGuid().ToString();
            _nameId = nameId;
            // UTC to the second with a literal Z suffix, formatted with the invariant culture so
            // digits and separators do not follow the server locale.
            _issue_instant = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            _issuer = entityId;
        }

        // get the URL for HTTP-REDIRECT binding
        public string GetRedirectUrl(string samlEndpoint, string relayState = null)
        {
            string url = GetRequest(AuthRequestFormat.Base64);
            return Saml2Signature.SignRedirectUrl(samlEndpoint, url, relayState);
        }

        // get logout request
        private string GetRequest(AuthRequestFormat format)
        {
            using (StringWriter sw = new StringWriter())
            {
                XmlWriterSettings xws = new XmlWriterSettings();
                xws.OmitXmlDeclaration = true;
                using (XmlWriter xw = XmlWriter.Create(sw, xws))
                {
                    xw.WriteStartElement("samlp", "LogoutRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
                    xw.WriteAttributeString("ID", _id);
                    xw.WriteAttributeString("Version", "2.0");
                    xw.WriteAttributeString("IssueInstant", _issue_instant);
                    // Issuer
                    xw.WriteStartElement("saml", "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
                    xw.WriteString(_issuer);
                    xw.WriteEndElement();
                    // NameID
                    xw.WriteStartElement("samlp", "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
                    xw.WriteString(_nameId);
                    xw.WriteEndElement();

                    xw.WriteEndElement();
                }

                // Only the Base64 format is produced; any other format falls through and returns
                // null.
                if (format == AuthRequestFormat.Base64)
                {
                    MemoryStream ms = new MemoryStream();
                    // The deflate stream leaves ms open, so closing the writer flushes the
                    // compressed bytes while ms stays readable.
                    StreamWriter binaryWriter = new StreamWriter(new DeflateStream(ms, CompressionMode.Compress, true), new UTF8Encoding(false));
                    binaryWriter.Write(sw.ToString());
                    binaryWriter.Close();

                    // GetBuffer can be longer than the written data, so only the first Length
                    // bytes are encoded.
                    return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length, Base64FormattingOptions.None);
                }
            }
            return null;
        }
    }
}
