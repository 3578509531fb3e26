/*
 * Holds an on/off switch plus the subject and body text for a custom email.
 */
using System.ComponentModel.DataAnnotations;

namespace Eldatix.TorvaNia.Domain.Model
{
	public class CustomEmailIntegration
	{
		#region Properties

		public bool IsActive { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }
		#endregion
	}
}
