/*
 * Checks a package archive against a signed manifest. It finds the checksum.xml entry, verifies
 * the manifest's XML signature with the RSA public key loaded at construction, and then compares
 * an MD5 hash of every other entry with the value the manifest lists. The path overloads open the
 * archive read-only and delegate to the ZipArchive ones. Verify wraps IsValid and throws
 * InvalidSignatureException on a false result. Entries are hashed only after the signature check
 * passes, because the two checks are joined with a short-circuit and.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Eldatix.CD.BrandsRepository;
using Eldatix.CD.Manager.Pkg.Verification.Exceptions;
using Crypto.Extensions;
using System.IO.Compression;
using System.IO;

namespace Eldatix.CD.Manager.Pkg.Verification
{
    public class PackageVerificator : IPackageVerificator
    {
        /// <summary>
        /// Set once in the constructor from the key text it is given, and used by every signature
        /// check.
        /// </summary>
        private readonly RSACryptoServiceProvider _rsaKey;

        /// <summary>
        /// Create verficator from brand public key.
        /// </summary>
        /// <remarks>
        /// Shortcut method.
        /// </remarks>
        /// <param name="brand"></param>
        /// <returns></returns>
        public static PackageVerificator FromBrand(string brand)
        {
            // Single throws unless exactly one brand id matches, ignoring case.
            var brandModel = BrandsRepository.BrandsRepository.Default.Brands.Single(x => string.Equals(x.Id, brand, StringComparison.InvariantCultureIgnoreCase));
            return new PackageVerificator(brandModel?.PublicSignKey);
        }

        public PackageVerificator(string publicKey)
        {
            // Any exception raised while creating the provider or parsing the key text is
            // rewrapped as SignatureValidationException.
            try
            {
                _rsaKey = new RSACryptoServiceProvider();
                _rsaKey.LoadPublicKeyPEM(publicKey);
            }
            catch (Exception ex)
            {
                throw new SignatureValidationException("Invalid public key", ex);
            }
        }


        /// <summary>
        /// Validates packages signature.
        /// </summary>
        /// <param name="packagePath"></param>
        /// <returns></returns>
        public bool IsValid(string packagePath)
        {
            // The archive is opened read-only and disposed after the check, so the file is
            // released even when IsValid throws.
            using (var package = ZipFile.Open(packagePath, ZipArchiveMode.Read))
            {
                return IsValid(package);
            }
        }

        /// <summary>
        /// Validates packages signature.
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        public bool IsValid(ZipArchive package)
        {
            try
            {
                // SingleOrDefault throws if two entries share this name in different folders, and
                // that error surfaces as SignatureValidationException.
                var checksumFile = package.Entries.SingleOrDefault(x => x.Name == Constants.FileNames.SignatureFile);
                if (checksumFile == null)
                {
                    return false;
                }

                // PreserveWhitespace keeps the text exactly as it was signed, because dropping
                // whitespace would change the signed content. A null XmlResolver stops the loader
                // from fetching external resources.
                var document = new XmlDocument
                {
                    PreserveWhitespace = true,
                    XmlResolver = null,
                };
                document.Load(checksumFile.Open());

                return VerifySignature(document)
                       && VerifyContent(package, document);
            }
            catch (Exception ex)
            {
                // Every error, such as a malformed manifest or an unreadable entry, becomes
                // SignatureValidationException, so false is returned only by a completed check
                // that failed.
                throw new SignatureValidationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Validates packages signature and throws exception.
        /// </summary>
        /// <param name="packagePath"></param>
        public void Verify(string packagePath)
        {
            if (!IsValid(packagePath))
            {
                // Only the last backslash-separated part of the path goes into the message; for
                // example, C:\pkgs\app.zip gives 'app.zip', while a path using forward slashes
                // appears whole.
                throw new InvalidSignatureException($"Package '{packagePath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Last()}' is corrupted.");
            }
        }

        /// <summary>
        /// Validates packages signature and throws exception.
        /// </summary>
        /// <param name="package"></param>
        public void Verify(ZipArchive package)
        {
            if (!IsValid(package))
            {
                throw new InvalidSignatureException("Package verification failed.");
            }
        }


        /// <summary>
        /// Verify signature of checksum file.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private bool VerifySignature(XmlDocument document)
        {
            var signature = document?.GetElementsByTagName(Constants.XmlElementNames.Signature);
            // Exactly one Signature element is accepted, and having none or several gives false. A
            // null document also yields a null count here, which likewise gives false.
            if (signature?.Count != 1)
            {
                return false;
            }

            var signed = new SignedXml(document);
            signed.LoadXml((XmlElement)signature[0]);

            // CheckSignature validates the signed references and the signature value against this
            // key only, not against any key embedded in the manifest.
            return signed.CheckSignature(_rsaKey);
        }

        private bool VerifyContent(ZipArchive package, XmlDocument checksums)
        {
            var checksumList = checksums.GetElementsByTagName(Constants.XmlElementNames.Item);
            // The number of Item elements must equal the number of non-manifest entries, and every
            // non-manifest entry counts, including folder entries. Together with the per-item
            // lookup below, this makes an added or removed entry fail the check.
            if (checksumList.Count != package.Entries.Count(x => x.Name != Constants.FileNames.SignatureFile))
            {
                return false;
            }

            var result = true;

            var actual = new List<Tuple<string, string>>();
            foreach (var entry in package.Entries.Where(x => x.Name != Constants.FileNames.SignatureFile))
            {
                // Paths are lower-cased, so manifest paths must be lower-case to match. Checksums
                // are uppercase hex, and the ordinal comparison below requires the manifest values
                // to be uppercase too.
                actual.Add(new Tuple<string, string>(entry.FullName.ToLowerInvariant(), GetPartChecksum(entry)));
            }

            for (int i = 0; i < checksumList.Count; i++)
            {
                // Each Item is read by position, with its first child node as the path and its
                // second as the checksum. Because whitespace is preserved, whitespace between
                // elements becomes a child node, so the manifest must have none before or between
                // these two.
                var uriValue = checksumList.Item(i)?.ChildNodes.Item(0)?.InnerText;
                var checksum = checksumList.Item(i)?.ChildNodes.Item(1)?.InnerText;

                // SingleOrDefault throws if two entries share the same lower-cased path, for
                // example Readme.txt and README.txt.
                var partChecksum = actual.SingleOrDefault(x => x.Item1 == uriValue);
                if (uriValue == null || partChecksum == null || partChecksum.Item2 != checksum)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        private string GetPartChecksum(ZipArchiveEntry part)
        {
            using (MD5 md5 = MD5.Create())
            using (Stream stream = part.Open())
            {
                // For example, hash bytes 0x0A and 0xFF become "0A-FF" and then "0AFF", so MD5's
                // 16 bytes give 32 uppercase hex characters.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
