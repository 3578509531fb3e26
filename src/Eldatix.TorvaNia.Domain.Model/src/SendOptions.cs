/*
 * Groups the email and FTP format settings with the chosen send channels.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class SendOptions
	{
        public EmailSendFormat Email { get; set; }

        public SendFormat FTP { get; set; }

        public SendChannel Channel { get; set; }
	}
}
