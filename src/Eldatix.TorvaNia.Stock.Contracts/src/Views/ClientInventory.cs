/*
 * Client view of an inventory with its item lines, tied to a device id. Id and Version fail
 * DataAnnotations validation when null, and Id also fails when empty or whitespace.
 */
namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    using System;
    using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;

	public class ClientInventory
    {       
      
        [Required]
        public string Id { get; set; }

        [Required]
        public System.Nullable<Int32> Version { get; set; }
        public string DeviceId { get; set; }
        public Boolean IsOpenStorageDevice { get; set; }
        public IEnumerable<ClientInventoryItem> InventoryItems { get; set; }
    }
}
