/*
 * Chooses the X509 certificates the identity server signs tokens and protects cookies with. Each
 * loader first looks up a certificate by thumbprint in the machine's personal store and, when the
 * thumbprint is empty or has no match, falls back to PFX files embedded as resources. For token
 * signing, the fallback loads two embedded certificates and a flag decides which one signs and
 * which one is only published for validation. AddTokenSigningCertificates then registers whatever
 * LoadTokenSigningCertificates returned on the IdentityServer builder.
 */
using Eldatix.TorvaNia.IdentityServer.Properties;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Eldatix.TorvaNia.IdentityServer.Configuration
{
	internal static class CertificateHelper
	{
		private const string DefaultTokenSigningCertificateName = "token-signing-cert.pfx";
		private const string DefaultTokenSigningCertificatePassword = "<token-signing-certificate-password>";

		/// <summary>
		/// The previous certificate is opened with the same default token-signing password.
		/// </summary>
		private const string PreviousTokenSigningCertificateName = "token-signing-cert-old.pfx";

		private const string DefaultCookieProtectionCertificateName = "cookie-protection-cert.pfx";
		private const string DefaultCookieProtectionCertificatePassword = "<cookie-protection-certificate-password>";

		internal static TokenSigningCertificates LoadTokenSigningCertificates(string preferedThumbprint, bool useNewSigningKey)
		{
			// A store match returns a null Validation, so in that case only one key is registered
			// and none is published alongside it.
			var certificate = FindInLocalMachineStore(preferedThumbprint);
			if (certificate != null)
			{
				Serilog.Log.Information("Token signing: certificate of thumbprint {Thumbprint} from the local machine store used, signs until {NotAfter:O}.", certificate.Thumbprint, certificate.NotAfter);
				return new TokenSigningCertificates(certificate, null);
			}

			var newCert = LoadEmbedded(DefaultTokenSigningCertificateName, DefaultTokenSigningCertificatePassword);
			var previousCert = LoadEmbedded(PreviousTokenSigningCertificateName, DefaultTokenSigningCertificatePassword);

			// With useNewSigningKey true, the new certificate signs and the old one stays
			// published so tokens it signed still validate. With false, the old one keeps signing
			// while the new one is already published ahead of the switch.
			var actualCert = useNewSigningKey
				? new TokenSigningCertificates(Signing: newCert, Validation: previousCert)
				: new TokenSigningCertificates(Signing: previousCert, Validation: newCert);
			// The expired flags compare NotAfter with local time and are only logged; expired
			// certificates are still returned and used.
			Serilog.Log.Information("Token signing: default embeded debug certificates used (UseNewSigningKey={UseNewSigningKey}). Signing {SigningThumbprint} (expires {SigningNotAfter:O}, expired {SigningExpired}), additionally published {ValidationThumbprint} (expires {ValidationNotAfter:O}, expired {ValidationExpired}).", useNewSigningKey, actualCert.Signing.Thumbprint, actualCert.Signing.NotAfter, actualCert.Signing.NotAfter < DateTime.Now, actualCert.Validation.Thumbprint, actualCert.Validation.NotAfter, actualCert.Validation.NotAfter < DateTime.Now);

			return actualCert;
		}

		internal static IIdentityServerBuilder AddTokenSigningCertificates(this IIdentityServerBuilder builder, TokenSigningCertificates certificates)
		{
			builder.AddSigningCredential(certificates.Signing, "RS256");
			// The validation key is added only in the embedded fallback case, where Validation is
			// set.
			return certificates.Validation is null ? builder : builder.AddValidationKey(certificates.Validation, "RS256");
		}

		/// <summary>
		/// Loads the certificate from the store if it matches the thumbprint, otherwise loads the default one from the embedded resources.
		/// </summary>
		internal static X509Certificate2 LoadCookieProtectionCertificate(string preferedThumbprint)
		{
			return LoadCertificate("Cookie protection", preferedThumbprint, DefaultCookieProtectionCertificateName, DefaultCookieProtectionCertificatePassword);
		}

		/// <summary>
		/// Loads the certificate from the store if it matches the thumbprint, otherwise uses the provided default one.
		/// </summary>
		private static X509Certificate2 LoadCertificate(string reason, string thumbprint, string defaultName, string defaultPassword)
		{
			var certificate = FindInLocalMachineStore(thumbprint);
			if (certificate != null)
			{
				Serilog.Log.Information(reason + ": certificate of thumbprint " + thumbprint + " from the local machine store used.");
				return certificate;
			}

			Serilog.Log.Information(reason + ": default embeded debug certificate used.");
			return LoadEmbedded(defaultName, defaultPassword);
		}

		/// <summary>
		/// Returns a certificate of a specific thumbprint from the local machine store, or <c>null</c> if none is found.
		/// </summary>
		private static X509Certificate2 FindInLocalMachineStore(string thumbprint)
		{
			// A null or empty thumbprint skips the store, which makes callers fall back to the
			// embedded certificate.
			if (string.IsNullOrEmpty(thumbprint))
			{
				return null;
			}

			// .NET on Linux has no LocalMachine/My store; the current user's store stands in for it there.
			var store = new X509Store(StoreName.My, OperatingSystem.IsWindows() ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadOnly);
			// Passing false for validOnly returns matches even when they fail chain validation or
			// have expired.
			var certificates = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

			// If several certificates share the thumbprint, the first one found is used.
			var result = certificates.Count == 0 ? null : certificates[0];
			store.Close();
			return result;
		}

		private static X509Certificate2 LoadEmbedded(string name, string password)
		{
			// The name must match a byte-array resource in Properties.Resources, and the password
			// must open that PFX.
			return new X509Certificate2((byte[]) Properties.Resources.ResourceManager.GetObject(name)!, password);
		}

		internal sealed record TokenSigningCertificates(X509Certificate2 Signing, X509Certificate2? Validation);
	}
}
