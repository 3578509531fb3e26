/*
 * Named API key entity with an optional expiration date; ToString prints only Id and Name, never
 * the Key value.
 */
using System;
using System.ComponentModel.DataAnnotations;

using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.AccessControl
{
	public class ApiKey : Entity
	{
		[Required]
		public string Name { get; set; }

		public string Key { get; set; }

		public DateTimeOffset? ExpirationDate { get; set; }

		public override string ToString()
		{
			return $"ApiKey(id={Id},name={Name})";
		}
	}
}
