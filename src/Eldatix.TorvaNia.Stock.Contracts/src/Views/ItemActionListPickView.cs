/*
 * Pick view of an item action list naming its type, device and stock. Access checks use the view's
 * Id as an ItemActionList id, not ItemActionListId.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
    public class ItemActionListPickView : IAuthorizedViewEntity
    {
        public String Id { get; set; }
        public String ItemActionListId { get; set; }
        public ItemActionType Type { get; set; }
        public String DeviceId { get; set; }
        public String DeviceName { get; set; }
        public String StockName { get; set; }

        /// <summary>
        /// A new one-element array is built on each call.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[] { new AuthorizedViewInfo(Id, typeof(ItemActionList)) };
        }
    }
}
