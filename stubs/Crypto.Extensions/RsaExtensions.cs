// Stand-in for the Crypto.Extensions library (not the real library): PEM key loading for RSACryptoServiceProvider.
using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace Crypto.Extensions
{
    public static class RsaExtensions
    {
        /// <summary>
        /// Loads a "PUBLIC KEY" or "RSA PUBLIC KEY" PEM block into the provider.
        /// </summary>
        public static void LoadPublicKeyPEM(this RSACryptoServiceProvider provider, string pem)
        {
            using (var reader = new StringReader(pem))
            {
                var key = (RsaKeyParameters) new PemReader(reader).ReadObject();
                provider.ImportParameters(DotNetUtilities.ToRSAParameters(key));
            }
        }
    }
}
