/*
 * Pairs an Id string with an array of string Values.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
    public class Lookup
    {
        public string Id { get; set; }

        public string[] Values { get; set; }
    }
}
