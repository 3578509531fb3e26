/*
 * Builds the view models for the sign-in pages: login, logged-out, licence acceptance, password
 * change, loading and error screens, plus the external sign-in model. Most builders take the
 * IdentityServer4 AuthorizationRequest the page is answering. The logged-out builder works from a
 * short name, and one error builder works from a message token. It also exposes service-access
 * lookups by customer profile or by short name.
 */
namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    using IdentityServer4.Models;
    using System.Collections.Generic;
    using System.Security.Claims;
    using System.Threading;
    using System.Threading.Tasks;
    using Eldatix.TorvaNia.IdentityServer.Controllers;
    using Eldatix.TorvaNia.IdentityServer.Controllers.Account;
    using Eldatix.TorvaNia.IdentityServer.Controllers.License;

    public interface IIdentityViewModelBuilder
    {
        /// <summary>
        /// Synchronous, unlike most builders here. It returns an ExternalSignInViewModel, and the
        /// authorization request is optional.
        /// </summary>
        ExternalSignInViewModel GetSignInPolicyId(string shortName, AuthorizationRequest? authorizationRequest = null);

        Task<LoginViewModel> GetLoginViewModelAsync(AuthorizationRequest authorizationRequest, CancellationToken cancellationToken);

        Task<LoggedOutViewModel> GetLoggedOutViewModelAsync(string shortName, LogoutRequest? logoutRequest, CancellationToken cancellationToken);

        /// <summary>
        /// Besides the request, it needs the user's claims and user name.
        /// </summary>
        Task<LicenseViewModel> GetLicenseViewModelAsync(IEnumerable<Claim> claims,
                                                        AuthorizationRequest authorizationRequest,
                                                        string userName,
                                                        CancellationToken cancellationToken);

        Task<ChangePasswordViewModel> GetChangePasswordViewModelAsync(AuthorizationRequest authorizationRequest, CancellationToken cancellationToken);

        /// <summary>
        /// The customer profile and cancellation token are optional.
        /// </summary>
        Task<LoadingViewModel> GetLoadingViewModelAsync(AuthorizationRequest authorizationRequest, IIdentityCustomerProfile? customer = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<ErrorViewModel> GetErrorViewModelAsync(AuthorizationRequest authorizationRequest, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Synchronous counterpart that builds the error page from an error message token alone.
        /// </summary>
        ErrorViewModel GetErrorViewModel(string errorMessageToken);

        /// <summary>
        /// Two overloads: one takes a loaded customer profile, the other only a short name. Both
        /// may return null.
        /// </summary>
        Task<IServiceAccess?> GetServiceAccessUntilAsync(IIdentityCustomerProfile customer, CancellationToken cancellationToken);
        Task<IServiceAccess?> GetServiceAccessUntilAsync(string shortName, CancellationToken cancellationToken);
    }
}
