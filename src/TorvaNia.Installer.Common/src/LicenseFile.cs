using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Eldatix.TorvaNia.Licensing.Data;
using Newtonsoft.Json;

namespace TorvaNia.Installer.Common
{
    /// <summary>
    /// Reads a license file: JSON with "Data" (base64 of the license JSON) and "Signature" (base64
    /// RSA SHA-256 signature of the Data bytes). The license is returned only when the signature
    /// verifies against the given public key (RSAKeyValue XML).
    /// </summary>
    internal static class LicenseFile
    {
        public static CustomerLicense Read(string path, string signatureKey)
        {
            if (string.IsNullOrWhiteSpace(signatureKey))
            {
                throw new InvalidOperationException("License signature key is not set.");
            }

            var file = JsonConvert.DeserializeObject<SignedLicense>(File.ReadAllText(path));
            if (file == null || string.IsNullOrEmpty(file.Data) || string.IsNullOrEmpty(file.Signature))
            {
                throw new InvalidDataException("License file has no data or signature.");
            }

            var data = Convert.FromBase64String(file.Data);
            using (var rsa = RSA.Create())
            {
                var key = XElement.Parse(signatureKey);
                rsa.ImportParameters(new RSAParameters
                {
                    Modulus = Convert.FromBase64String((string)key.Element("Modulus")),
                    Exponent = Convert.FromBase64String((string)key.Element("Exponent"))
                });

                if (!rsa.VerifyData(data, Convert.FromBase64String(file.Signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    throw new InvalidDataException("License file signature is not valid.");
                }
            }

            return JsonConvert.DeserializeObject<CustomerLicense>(Encoding.UTF8.GetString(data));
        }

        private class SignedLicense
        {
            public string Data { get; set; }

            public string Signature { get; set; }
        }
    }
}
