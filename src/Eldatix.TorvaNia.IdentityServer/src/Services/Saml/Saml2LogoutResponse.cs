/*
 * Parses a SAML 2.0 LogoutResponse received as a Base64 string and answers two questions about it:
 * whether its status is success, and which request it replies to. The constructor decodes the
 * document once and builds a namespace manager. IsSucceded and GetInResponseToID then query that
 * stored document, so both rely on the constructor having completed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace Eldatix.TorvaNia.IdentityServer.Services.Saml
{
    public class Saml2LogoutResponse
    {
        private XmlDocument _xml;
        private XmlNamespaceManager _namespaceManager;

        // create the response from response string
        public Saml2LogoutResponse(string response)
        {
            DecodeResponse(response);
        }

        // whether the SAMLResponse is succeded
        public bool IsSucceded()
        {
            // Takes the first StatusCode directly under Status, which is the top-level code. Its
            // Value is lowercased so the success URI matches regardless of case.
            XmlNodeList statusNode = _xml.SelectNodes("//samlp:Status/samlp:StatusCode", _namespaceManager);
            string statusCode = statusNode[0].Attributes["Value"].Value;
            return statusCode.ToLower().Contains("saml:2.0:status:success");
        }

        public string GetInResponseToID()
        {
            return _xml.DocumentElement.Attributes["InResponseTo"].Value;
        }

        // Decode response from base64 string
        private void DecodeResponse(string response)
        {
            byte[] concatenatedBytes = Convert.FromBase64String(response);
            _xml = new XmlDocument();
            _xml.PreserveWhitespace = true;
            // With no resolver set, external entities and DTD references in the received XML are
            // not fetched.
            _xml.XmlResolver = null;
            try
            {
                // direct encoded
                _xml.LoadXml(Encoding.UTF8.GetString(concatenatedBytes));
            }
            catch (XmlException)
            {
                // Bytes that fail to parse as XML are treated as raw deflate data, the encoding
                // the redirect binding uses. A failure at this stage propagates out of the
                // constructor.
                var memoryStream = new MemoryStream(concatenatedBytes);
                // encoded by redirect method
                using (var decompressedStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
                {
                    using (var streamReader = new StreamReader(decompressedStream))
                    {
                        _xml.LoadXml(streamReader.ReadToEnd());
                    }
                }
            }
            // Xml response namespace manager
            _namespaceManager = GetNamespaceManager(_xml);
        }

        // Create namespace manager in deal with Status tag
        private static XmlNamespaceManager GetNamespaceManager(XmlDocument xmlDoc)
        {
            // Only the samlp prefix is mapped, so XPath queries against this manager can use that
            // prefix alone.
            XmlNamespaceManager nsManager = new XmlNamespaceManager(xmlDoc.NameTable);
            nsManager.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
            return nsManager;
        }
    }
}
