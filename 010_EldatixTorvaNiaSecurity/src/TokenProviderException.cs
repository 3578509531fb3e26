using System;

using IdentityModel.Client;

namespace Eldatix.TorvaNia.Security
{
    using System.Net;

    /// <summary>
    /// Wraps a failed token response. The message combines the protocol error, the HTTP reason and
    /// the status code.
    /// </summary>
    public class TokenProviderException : Exception
    {
        private readonly TokenResponse _response;

        public HttpStatusCode HttpStatusCode => _response.HttpStatusCode;

        public TokenProviderException(TokenResponse response)
            : base($"Error: {response.Error}, Error reason: {response.HttpErrorReason}, Error status code: {response.HttpStatusCode}")
        {
            _response = response;
        }
    }
}
