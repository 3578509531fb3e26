/*
 * Builds an HTML inventory summary email for one device. The caller first calls CreateForSFI or
 * CreateForAP, which empties the row buffer and creates the email with its subject once, then
 * calls AddInventory for each item, and finally calls Compose, which wraps the rows in a header,
 * table and footer and sets the receivers. Device lookups go through a per-instance cache, so the
 * subject and the body share one repository fetch. Text values are HTML-encoded before they enter
 * the markup.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Infrastructure;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Views;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;
using Eldatix.TorvaNia.Stock.Lookups;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
    /// <summary>
    /// Builds the inventory emails.
    /// </summary>
    public class InventoryEmailBuilder
    {
        /// <summary>
        /// Caches devices by id for this builder's lifetime, null results included, so repeated
        /// name lookups fetch only once.
        /// </summary>
        private Dictionary<string, Device> _devices;

        private InventoryEmailBuilderParams _params;

        /// <summary>
        /// Holds the row markup between a Create call and Compose; each Create call empties it.
        /// </summary>
        private StringBuilder _table;

        /// <summary>
        /// Set by the first Create call only, so later Create calls keep the first subject and only
        /// reset the rows; Compose needs it set.
        /// </summary>
        private Email _email;

        public InventoryEmailBuilder(InventoryEmailBuilderParams emailBuilderParams)
        {
            _params = emailBuilderParams;
            _devices = new Dictionary<string, Device>();
            _table = new StringBuilder();
        }

        public void CreateForSFI()
        {
            _table.Clear();

            if (_email != null)
            {
                return;
            }

            _email = new Email
            {
                Subject = $"Shop Floor Interface inventory summary for device '{GetDevice(_params.DeviceId)?.Name}'"
            };
        }

        public void CreateForAP()
        {
            _table.Clear();

            if (_email != null)
            {
                return;
            }

            _email = new Email
            {
                Subject = $"Admin Portal inventory summary for device '{GetDevice(_params.DeviceId)?.Name}'"
            };
        }


        public void AddInventory(ClientInventoryItem inventoryItem)
        {
            int id = -1;
            // The NeedsInventory rule shows as "New"; any other rule prints its enum name.
            string rule = inventoryItem.StockLocationRule != LocationAssignmentRule.NeedsInventory ? inventoryItem.StockLocationRule.ToString() : "New";
            // Converts the last-inventory time to the configured zone and format; a null result
            // leaves the cell empty.
            string lastInventory = inventoryItem.LastInventory.GetCurrentDateTime(_params.TimeZone, _params.AdjustDaylight)?.ToString(_params.TimeFormat);

            _table.Append("<tr>");
            // Deviation is real minus expected, and Discrepancy is that difference times standard
            // cost: expected 10, real 7 and cost 2.5 give -3 and (10-7)*2.5*-1 = -7.5. Both cells
            // stay empty without a real quantity.
            _table.Append(string.Format("<td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td><td>{7}</td><td>{8}</td><td>{9}</td>",
                                       Encode(inventoryItem.ItemExternalId),
                                       Encode(inventoryItem.ItemName),
                                       Encode(inventoryItem.StockLocation),
                                       rule,
                                       inventoryItem.ExpectedQuantity,
                                       inventoryItem.RealQuantity,
                                       inventoryItem.RealQuantity.HasValue
                                            ? (inventoryItem.ExpectedQuantity - inventoryItem.RealQuantity.Value) * -1
                                            : default(int?),
                                       (inventoryItem.RealQuantity.HasValue
                                            ? (decimal)(inventoryItem.ExpectedQuantity - inventoryItem.RealQuantity.Value)
                                            : default(decimal?)) * inventoryItem.StandardCost * (decimal)id,
                                       Encode(inventoryItem.UnitOfMeasure),
                                       Encode(lastInventory)));

            // The flag must not change between these calls and Compose, because Compose adds the
            // matching Comment header from it.
            if (_params.IsMandatoryReasonCodeForDiscrepancy)
            {
                _table.Append("<td>" + Encode(inventoryItem.Reason) + "</td>");
            }

            _table.Append("</tr>");
        }

        public Email Compose(string[] receivers)
        {
            _email.To = new List<string>(receivers);

            // The header lists the ten cells that AddInventory writes per row, plus the optional
            // Comment column.
            string comment = _params.IsMandatoryReasonCodeForDiscrepancy ? "<th>Comment</th>" : string.Empty;

            _email.Body = "<!DOCTYPE html><html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\">" +
                                             $@"<head><meta charset=""utf-8"" /></head><body>Inventory performed on device '{Encode(GetDevice(_params.DeviceId)?.Name)}'<br/><br/>" +
                                             @"<table style=""border: solid 1px black;"">" +
                                                 $@"<thead><tr><th>Item ID</th><th>Item name</th><th>Stock location</th><th>Status</th>" +
                                                   $@"<th>Quantity expected</th><th>Quantity</th><th>Deviation</th><th>Discrepancy</th><th>Unit of measure</th><th>Last inventory</th>{comment}</tr></thead>" +
                                                 $@"<tbody>{_table}</tbody>" +
                                             @"</table>" +
                                             $@"{ComposeBodyInformation()}" +
                                             @"</body></html>";
            return _email;
        }

        /// <summary>
        /// Builds the footer from the optional customer name and from the id and short name read
        /// from the current thread's principal.
        /// </summary>
        private string ComposeBodyInformation()
        {
            var body = new StringBuilder();
            body.Append("<p><br/>");
            if (!string.IsNullOrWhiteSpace(_params.CustomerName))
            {
                body.Append("Sent from " + Encode(_params.CustomerName) + ".<br/>");
            }

            body.Append($"Customer information {Encode(Thread.CurrentPrincipal.GetCustomerId())}/{Encode(Thread.CurrentPrincipal.GetCustomerShortName())}.");
            body.Append("</p>");

            return body.ToString();
        }

        private static string Encode(object value)
        {
            return WebUtility.HtmlEncode(value?.ToString());
        }

        /// <summary>
        /// Returns null when there is no repository or no id; otherwise it serves the device from
        /// _devices after the first fetch.
        /// </summary>
        private Device GetDevice(string deviceId)
        {
            if (_params.DeviceRepository == null || string.IsNullOrEmpty(deviceId))
            {
                return null;
            }

            if (!_devices.ContainsKey(deviceId))
            {
                _devices.Add(deviceId, _params.DeviceRepository.Get(_params.DeviceId));
            }

            return _devices[deviceId];
        }
    }
}
