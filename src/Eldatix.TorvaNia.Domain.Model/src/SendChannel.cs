/*
 * Nullable flags for each send channel: B2B, web service, FTP and email.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class SendChannel
	{
        public bool? IsB2B { get; set; }
        public bool? IsWebService { get; set; }
        public bool? IsFtp { get; set; }
        public bool? IsEmail { get; set; }
	}
}
