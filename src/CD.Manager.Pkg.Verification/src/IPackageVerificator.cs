/*
 * Contract for checking a signed package archive, either by file path or by an already opened
 * ZipArchive. The IsValid overloads report the result as a bool. The Verify overloads return
 * nothing and throw instead when the check fails, so callers choose between testing a package and
 * enforcing its validity.
 */
using System.IO.Compression;

namespace Eldatix.CD.Manager.Pkg.Verification
{
    /// <summary>
    /// In PackageVerificator, errors raised during checking surface as SignatureValidationException
    /// rather than as a false result, so IsValid can throw as well.
    /// </summary>
    public interface IPackageVerificator
    {
        /// <summary>
        /// Checks package signature.
        /// </summary>
        /// <param name="packagePath">Complete path to package.</param>
        /// <returns><c>true</c> if signature pass verification; otherwise <c>false</c></returns>
        bool IsValid(string packagePath);

        /// <summary>
        /// Checks package signature.
        /// </summary>
        /// <param name="package">Extracted package representation.</param>
        /// <returns><c>true</c> if signature pass verification; otherwise <c>false</c></returns>
        bool IsValid(ZipArchive package);

        /// <summary>
        /// Checks package signature.
        /// </summary>
        /// <param name="packagePath">Complete path to package.</param>
        /// <exception cref="Exceptions.InvalidSignatureException"></exception>
        void Verify(string packagePath);

        /// <summary>
        /// Checks package signature.
        /// </summary>
        /// <param name="package">Extracted package representation.</param>
        void Verify(ZipArchive package);
    }
}
