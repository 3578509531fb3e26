/*
 * Abstract base that holds a string Id and a nullable Version, which data annotations mark as
 * required.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace Eldatix.TorvaNia.Domain.Model
{
	public abstract class ClientEntity
	{
		#region Properties

        public string Id { get; set; }

        [Required]
        public int? Version { get; set; }

		#endregion
	}
}
