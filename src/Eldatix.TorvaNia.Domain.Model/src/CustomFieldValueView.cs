/*
 * Pairs a custom field's Id with a value held as a string.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class CustomFieldValueView
	{
		#region Properties

		public string CustomFieldId { get; set; }

		public string Value { get; set; }

		#endregion
	}
}
