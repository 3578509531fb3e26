/*
 * Named shift with optional From and To times and its ACL entries; nothing here checks that From
 * comes before To.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class Shift : Entity, IAuthorizedEntity<ShiftAcl>
	{
		[Required]
		public string Name { get; set; }
		
		public DateTime? From { get; set; }

		public DateTime? To { get; set; }

		public ICollection<ShiftAcl> Acl { get; set; }
	}
}
