/*
 * One choice in a custom field's ListItems, identified by Id and shown by Name.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class CustomFieldListItemView
	{
		#region Properties

		public string Id { get; set; }

		public string Name { get; set; }

		#endregion
	}
}
