/*
 * Plain holder for one B2B endpoint: URI, user and password.
 */
namespace TorvaNia.Configuration.Shared
{
    public class B2BConnectionSettings
    {
        public string Uri { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
