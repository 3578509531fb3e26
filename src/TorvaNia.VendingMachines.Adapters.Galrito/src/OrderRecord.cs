/*
 * Maps a pick order from the Galrito order framework into a flat record for the order cache,
 * renaming fields and cleaning the box name on the way.
 */
using System;
using Galrito.CompactTalk.Framework.OrderManagement;

namespace TorvaNia.VendingMachines.Adapters.Galrito
{
    internal class OrderRecord
    {
        public int Id { get; set; }
        public string Elevator { get; set; }
        public int TrayNo { get; set; }
        public int OpeningNo { get; set; }
        public string BoxName { get; set; }
        public int Quantity { get; set; }
        public OrderStatus Status { get; set; }
        public OrderMode Mode { get; set; }
        public DateTime? CreatedTime { get; set; }
        public string ItemName { get; set; }
        public string ItemDescription { get; set; }

        public static OrderRecord FromPickOrder(PickOrder pickOrder)
        {
            return new OrderRecord
            {
                Id = pickOrder.Id,
                OpeningNo = pickOrder.ServiceOpening,
                Elevator = pickOrder.ElevatorName,
                Quantity = (int)pickOrder.Quantity,
                BoxName = ParseBoxName(pickOrder.CurrentBoxName),
                TrayNo = pickOrder.TrayNo,
                Status = pickOrder.Status,
                Mode = pickOrder.Mode,
                ItemName = pickOrder.ArtNo,
                ItemDescription = pickOrder.ArtDescr
            };
        }

        /// <summary>
        /// Cuts the name at its first '(' and trims spaces, e.g. "Box 12 (A)" becomes "Box 12 " and
        /// then "Box 12". A name without '(' is only trimmed. Null stays null because the
        /// null-conditional comparison is false, so Substring is skipped, and Trim is skipped by
        /// the '?.'.
        /// </summary>
        private static string ParseBoxName(string boxName)
        {
            if (boxName?.IndexOf('(') > -1)
                boxName = boxName.Substring(0, boxName.IndexOf('('));

            return boxName?.Trim();
        }
    }
}
