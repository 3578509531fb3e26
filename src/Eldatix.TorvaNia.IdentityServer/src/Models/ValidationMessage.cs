using System.Collections.Generic;

namespace Eldatix.TorvaNia.IdentityServer.Models
{
    /// <summary>
    /// An application API's validation error: a message token and the values of its placeholders.
    /// </summary>
    public sealed class ValidationMessage
    {
        public ValidationError Error { get; set; }

        public sealed class ValidationError
        {
            public string Message { get; set; }

            public Dictionary<string, string> PlaceHolders { get; set; }
        }
    }
}
