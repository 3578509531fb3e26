/*
 * Sealed record pairing a string id with policy text.
 */
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
    public sealed class Policy : IIdentifyableType
    {
		public string Id { get; set; }
	    public string Text { get; set; }
    }
}
