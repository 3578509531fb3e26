/*
 * Authenticates a sign-in in one of two ways: from the local login form, or from claims returned
 * by an external identity provider. Both return an ASP.NET Core AuthenticateResult.
 */
namespace Eldatix.TorvaNia.IdentityServer.Contracts.Services
{
    using IdentityServer4.Models;
    using System.Collections.Generic;
    using System.Security.Claims;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authentication;
    using Eldatix.TorvaNia.IdentityServer.Controllers.Account;

    public interface IIdentityAuthenticationService
    {
        /// <summary>
        /// The IdentityServer4 authorization request is nullable, so either path can run without an
        /// authorization context.
        /// </summary>
        Task<AuthenticateResult> AuthenticateLocalAsync(LoginInputModel loginInputModel,
                                                        AuthorizationRequest? authorizationRequest,
                                                        CancellationToken cancellationToken);

        Task<AuthenticateResult> AuthenticateExternalAsync(IReadOnlyCollection<Claim> externalIdentityClaims,
                                                           AuthorizationRequest? authorizationRequest,
                                                           CancellationToken cancellationToken);
    }
}
