/*
 * Holds Azure AD B2C client settings under the "AzureB2C" section name and derives brand-specific
 * policy ids by appending a suffix to a base id. A brand gets its own suffix only when its enum
 * name appears in SupportedBrands; otherwise both policy methods fall back to "_SelvoVel". Both
 * methods rebuild the string on every call from the current property values.
 */
using System.Linq;

namespace Eldatix.TorvaNia.Configuration
{
    public sealed class AzureB2CSettings : Settings<AzureB2CSettings>
    {
        public static AzureB2CSettings Instance => _settings.Get();
        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Domain { get; set; }
        public string[] SupportedBrands { get; set; }
        public string SignInPolicyId { get; set; }
        public string PasswordResetPolicyId { get; set; }

        public AzureB2CSettings() : base("AzureB2C", null, true) { }

        /// <summary>
        /// Requires non-empty Authority, ClientId, ClientSecret, Domain and SignInPolicyId.
        /// SupportedBrands and PasswordResetPolicyId are not checked, so a true result says nothing
        /// about password reset.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(Authority) && !string.IsNullOrEmpty(ClientId) && !string.IsNullOrEmpty(ClientSecret)
                   && !string.IsNullOrEmpty(Domain) && !string.IsNullOrEmpty(SignInPolicyId);
        }

        public string GetSignInPolicyId(TorvaNiaBrand brand)
        {
            // Matches the enum name with ordinal, case-sensitive string equality. A null list or
            // an unlisted brand falls back to "_SelvoVel".
            if (SupportedBrands is null || !SupportedBrands.Contains(brand.ToString()))
            {
                return SignInPolicyId + "_SelvoVel";
            }

            // For example, base "B2C_1_signin" with Valvilia listed gives "B2C_1_signin_Valvilia". A
            // listed brand with no case here gets "_Neutral". A null base id leaves only the
            // suffix.
            return brand switch
            {
                TorvaNiaBrand.NoBrand => SignInPolicyId + "_NoBrand",
                TorvaNiaBrand.Zalvivia => SignInPolicyId + "_Zalvivia",
                TorvaNiaBrand.Mitedor => SignInPolicyId + "_Mitedor",
                TorvaNiaBrand.Valvilia => SignInPolicyId + "_Valvilia",
                TorvaNiaBrand.Pramet => SignInPolicyId + "_Pramet",
                _ => SignInPolicyId + "_Neutral",
            };
        }

        /// <summary>
        /// Follows the same brand rules as GetSignInPolicyId, with PasswordResetPolicyId as the
        /// base. For example, base "B2C_1_reset" gives "B2C_1_reset_SelvoVel" when Pramet is
        /// unlisted and "B2C_1_reset_Pramet" when Pramet is listed.
        /// </summary>
        public string GetPasswordResetPolicyId(TorvaNiaBrand brand)
        {
            if (SupportedBrands is null || !SupportedBrands.Contains(brand.ToString()))
            {
                return PasswordResetPolicyId + "_SelvoVel";
            }

            return brand switch
            {
                TorvaNiaBrand.NoBrand => PasswordResetPolicyId + "_NoBrand",
                TorvaNiaBrand.Zalvivia => PasswordResetPolicyId + "_Zalvivia",
                TorvaNiaBrand.Mitedor => PasswordResetPolicyId + "_Mitedor",
                TorvaNiaBrand.Valvilia => PasswordResetPolicyId + "_Valvilia",
                TorvaNiaBrand.Pramet => PasswordResetPolicyId + "_Pramet",
                _ => PasswordResetPolicyId + "_Neutral",
            };
        }

        private static AzureB2CSettings _settings = new AzureB2CSettings();
    }
}
