using TorvaNia.Installer.Common;

namespace TorvaNia.Installer
{
    /// <summary>
    /// Mail settings and support addresses returned by the admin portal (Administration/System/EmailSettings).
    /// </summary>
    public class AdminSmtpSettings
    {
        public string ServerAddress { get; set; }

        public string PortNo { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string SenderAddress { get; set; }

        public string ZalviviaSupportEmail { get; set; }

        public string MitedorSupportEmail { get; set; }

        public string ValviliaSupportEmail { get; set; }

        public string DravedorSupportEmail { get; set; }

        public string NeutralSupportEmail { get; set; }

        /// <summary>
        /// Server, numeric port and sender address are needed to send mail; user and password are
        /// optional.
        /// </summary>
        public bool IsValid()
        {
            return CommonValidation.IsValueSet(ServerAddress)
                   && CommonValidation.IsNumber(PortNo)
                   && CommonValidation.IsValueSet(SenderAddress);
        }
    }
}
