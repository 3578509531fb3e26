/*
 * Marker subclass for items on a product access group's include list.
 */
namespace Eldatix.TorvaNia.AccessControl
{
	public class IncludeListAssignment : ItemListAssignment
	{
	}
}
