using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eldatix.TorvaNia.Application.Security.Contracts;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Administration
{
    /// <summary>
    /// Class AdministrationOverviewServiceBase.
    /// </summary>
    /// <seealso cref="OverviewServiceBase" />
    public abstract class AdministrationOverviewServiceBase : OverviewServiceBase
    {
        /// <summary>
        /// The overviews exports container name
        /// </summary>
        public const string OverviewsExportsContainerName = "ssoverviewsexports";

        /// <summary>
        /// The task container name
        /// </summary>
        public const string TaskContainerName = "sstasks";

        /// <summary>
        /// The access control provider
        /// </summary>
        protected IAccessControlProvider _accessControlProvider;

        /// <summary>
        /// The device repository
        /// </summary>
        protected IDeviceRepository _deviceRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdministrationOverviewServiceBase"/> class.
        /// </summary>
        /// <param name="itemCategoryService">The item category service.</param>
        /// <param name="deviceRepository">The device repository.</param>
        /// <param name="accessControlProvider">The access control provider.</param>
        public AdministrationOverviewServiceBase(IItemCategoryService itemCategoryService, IDeviceRepository deviceRepository, IAccessControlProvider accessControlProvider) : base(itemCategoryService)
        {
            _deviceRepository = deviceRepository;
            _accessControlProvider = accessControlProvider;
        }

        /// <summary>
        /// Gets the accessible devices.
        /// </summary>
        /// <returns>IReadOnlyCollection&lt;System.String&gt;.</returns>
        protected IReadOnlyCollection<string> GetAccessibleDevices()
        {
            // The provider is optional; when present, its rules are refreshed before any check.
            _accessControlProvider?.ReloadIfRequired();
            // Ids are loaded first and then checked one by one in memory against the calling
            // thread's principal. Without a provider, every device is returned.
            var devices = _deviceRepository.Get().Select(x => x.Id).AsEnumerable()
                .Where(x => _accessControlProvider == null || _accessControlProvider.CheckAccess(Thread.CurrentPrincipal, "Device", "Get", x))
                .ToArray();
            return devices;
        }
    }
}
