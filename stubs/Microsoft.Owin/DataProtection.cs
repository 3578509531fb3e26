// Stand-in for Microsoft.Owin.Security's data protection types (not the real library).
namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);

        byte[] Unprotect(byte[] protectedData);
    }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }
}

namespace Owin
{
    using Microsoft.Owin.Security.DataProtection;

    public static class AppBuilderExtensions
    {
        private const string DataProtectionProviderKey = "security.DataProtectionProvider";

        public static void SetDataProtectionProvider(this IAppBuilder app, IDataProtectionProvider dataProtectionProvider)
        {
            app.Properties[DataProtectionProviderKey] = dataProtectionProvider;
        }

        public static IDataProtectionProvider GetDataProtectionProvider(this IAppBuilder app)
        {
            return app.Properties.TryGetValue(DataProtectionProviderKey, out var value) ? value as IDataProtectionProvider : null;
        }
    }
}
