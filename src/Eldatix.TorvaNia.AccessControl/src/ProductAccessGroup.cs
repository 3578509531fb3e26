/*
 * Named product access group holding include, exclude and quantity restriction item lists, plus
 * its own ACL entries. HasActiveIncludeList and HasActiveExcludeList are stored flags separate
 * from the lists, so a list may hold items while its flag is false; nothing here keeps the two in
 * step.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class ProductAccessGroup : Entity, IAuthorizedEntity<ProductAccessGroupAcl>
	{
		[Required]
		public string Name { get; set; }

		public string Description { get; set; }

		public bool HasActiveIncludeList { get; set; }
        public bool HasActiveExcludeList { get; set; }

        public virtual ICollection<IncludeListAssignment> IncludeList { get; set; }

		public virtual ICollection<ExcludeListAssignment> ExcludeList { get; set; }

		public virtual ICollection<QuantityRestrictionAssignment> QuantityRestrictionList { get; set; }

		public virtual ICollection<ProductAccessGroupAcl> Acl { get; set; }

		public override string ToString()
		{
			return $"ProductAccessGroup(name={Name},id={Id})";
		}
	}
}
