/*
 * SendFormat that adds custom email subject and body settings.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class EmailSendFormat : SendFormat
	{
		#region Properties
        public CustomEmailIntegration CustomEmail { get; set; }
		#endregion
	}
}
