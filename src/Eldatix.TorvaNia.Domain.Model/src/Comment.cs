/*
 * Abstract Entity subclass that carries a comment's text, user name, optional timestamp and an
 * EntityId string.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace Eldatix.TorvaNia.Domain.Model
{
	public abstract class Comment : Entity
	{
		#region Properties
        public DateTimeOffset? Timestamp { get; set; }

        public string UserName { get; set; }

        public string Text { get; set; }

        public string EntityId { get; set; }
		#endregion
	}
}
