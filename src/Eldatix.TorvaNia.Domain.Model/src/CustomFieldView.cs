/*
 * Describes one custom field by its Id, name, CustomFieldType and mandatory flag, with its
 * CustomFieldListItemView entries held in ListItems.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.Domain.Model
{
	public class CustomFieldView
	{
		#region Properties

		public string Id { get; set; }

		public string Name { get; set; }

		public CustomFieldType Type { get; set; }

		public bool IsMandatory { get; set; }

        public ICollection<CustomFieldListItemView> ListItems { get; set; }

        #endregion
    }
}
