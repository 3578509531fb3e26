/*
 * Checks each authorize request against the signed-in user's customer: it compares the customer
 * named by a "tenant:" acr value with the customer in the subject's claims and forces a fresh
 * login when they differ.
 */
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.IdentityServer.Services
{
    internal sealed class IdentityAuthorizeRequestValidator : ICustomAuthorizeRequestValidator
    {
        private readonly ILogger<IdentityAuthorizeRequestValidator> _logger;

        public IdentityAuthorizeRequestValidator(ILogger<IdentityAuthorizeRequestValidator> logger)
        {
            _logger = logger;
        }

        public Task ValidateAsync(CustomAuthorizeRequestValidationContext context)
        {
            var validatedRequest = context.Result.ValidatedRequest;
            // Only the SAML login callback marks a request as SAML-authenticated, after it checked the
            // identity provider's response; a client cannot bring that mark in its own parameters.
            validatedRequest.Raw.Remove("SAMLUserAuthenticated");
            // Takes the first acr value containing "tenant:" and strips that text, so
            // "tenant:acme" gives "acme"; with no such value the expected customer is null.
            var expectedCustomer = validatedRequest.AuthenticationContextReferenceClasses.FirstOrDefault(x => x.Contains("tenant:"))?.Replace("tenant:", "");
            // The "cust_name" claim wins; "customerShortName" is read only when it is absent.
            var actualCustomer = validatedRequest.Subject.FindFirst("cust_name")?.Value ?? validatedRequest.Subject.FindFirst("customerShortName")?.Value;
            _logger.LogDebug("Validation authorization request with expected customer '{ExpectedCustomer}' (acr values) to detected customer '{DetectedCustomer}' (claims).", expectedCustomer, actualCustomer);
            // Users of "$$global" or with no customer claim always pass; otherwise a null expected
            // customer never matches, and "Acme" still matches "acme" because case is ignored.
            if (actualCustomer != "$$global" && actualCustomer != null && string.Equals(actualCustomer, expectedCustomer, System.StringComparison.CurrentCultureIgnoreCase) == false)
            {
                _logger.LogWarning("Authorize request is no longer valid because expected customer '{ExpectedCustomer}' (acr values) differs from detected customer '{DetectedCustomer}' (claims). Invalidating.", expectedCustomer, actualCustomer);
                // Setting both the acr marker and the prompt mode makes the request demand a new
                // login instead of reusing the existing session.
                validatedRequest.AuthenticationContextReferenceClasses.Add("prompt:login");
                validatedRequest.PromptMode = "login";
                return Task.CompletedTask;
            }

            return Task.CompletedTask;
        }
    }
}
