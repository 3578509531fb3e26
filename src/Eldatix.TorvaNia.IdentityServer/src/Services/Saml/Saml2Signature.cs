using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Web;
using System.Xml;

namespace Eldatix.TorvaNia.IdentityServer.Services.Saml
{
    /// <summary>
    /// The SAML HTTP-Redirect URLs and the check of signed SAML messages.
    /// </summary>
    public static class Saml2Signature
    {
        /// <summary>
        /// The endpoint with the deflated, Base64-encoded message and the relay state. The message
        /// goes unsigned: the identity server holds only the public part of its SAML signing
        /// certificate (SamlSigning.crt).
        /// </summary>
        public static string SignRedirectUrl(string samlEndpoint, string samlRequest, string relayState)
        {
            var url = samlEndpoint + (samlEndpoint.Contains('?') ? "&" : "?") + "SAMLRequest=" + HttpUtility.UrlEncode(samlRequest);
            return string.IsNullOrEmpty(relayState) ? url : url + "&RelayState=" + HttpUtility.UrlEncode(relayState);
        }

        /// <summary>
        /// Whether the document's XML signature verifies with the certificate the signature
        /// carries, and that certificate has the customer's configured thumbprint.
        /// </summary>
        public static bool IsValid(XmlDocument xml, string certificateThumbprint)
        {
            var signatureNodes = xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatureNodes.Count == 0 || string.IsNullOrEmpty(certificateThumbprint))
            {
                return false;
            }

            var signedXml = new SignedXml(xml);
            signedXml.LoadXml((XmlElement)signatureNodes[0]);

            foreach (KeyInfoClause clause in signedXml.KeyInfo)
            {
                if (clause is KeyInfoX509Data x509Data)
                {
                    foreach (X509Certificate2 certificate in x509Data.Certificates)
                    {
                        if (string.Equals(certificate.Thumbprint, certificateThumbprint.Replace(" ", string.Empty), System.StringComparison.OrdinalIgnoreCase))
                        {
                            return signedXml.CheckSignature(certificate, true);
                        }
                    }
                }
            }

            return false;
        }
    }
}
