/*
 * Storage module row with a device link, an address, an optional order and a data matrix code.
 */
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock;

namespace Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views
{
	public class LantarioStorageModuleView : IAuthorizedViewEntity
    {
        public string Id { get; set; }

        public string StorageDeviceId { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public int? Order { get; set; }

        public string DataMatrixCode { get; set; }

        /// <summary>
        /// Each enumeration yields exactly one entry, keyed by StorageDeviceId with the
        /// StorageDevice type.
        /// </summary>
        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            yield return new AuthorizedViewInfo(StorageDeviceId, typeof(StorageDevice));
        }
    }
}
