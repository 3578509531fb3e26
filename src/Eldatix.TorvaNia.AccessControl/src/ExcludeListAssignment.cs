/*
 * Marker subclass for items on a product access group's exclude list.
 */
using Eldatix.TorvaNia.Domain.Model.AccessControl;

namespace Eldatix.TorvaNia.AccessControl
{
	public class ExcludeListAssignment : ItemListAssignment
	{
	}
}
