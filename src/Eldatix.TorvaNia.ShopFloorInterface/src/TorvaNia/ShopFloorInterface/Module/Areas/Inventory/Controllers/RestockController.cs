using Eldatix.TorvaNia.Core;
using Eldatix.TorvaNia.Core.Security;
using Eldatix.TorvaNia.Core.Services.IdentityServices;
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
using TorvaNia.ShopFloorInterface.ItemFlow.Business;
using TorvaNia.ShopFloorInterface.ItemFlow.Business.Errors;
using TorvaNia.ShopFloorInterface.ItemFlow.Business.Filtering.FilteringSorting;
using TorvaNia.ShopFloorInterface.Module.Areas.Inventory.Models;
using TorvaNia.ShopFloorInterface.Module.Areas.Security;
using TorvaNia.ShopFloorInterface.Module.Areas.Shared.Controllers;
using TorvaNia.ShopFloorInterface.Module.Attributes;
using TorvaNia.ShopFloorInterface.Module.Exceptions;
using Eldatix.TorvaNia.ShopFloorInterface.Respository.ItemFlow;
using TorvaNia.ShopFloorInterface.Module.Providers;
using TorvaNia.ShopFloorInterface.Module.Utils;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Eldatix.TorvaNia.ShopFloorInterface.Respository.Security;
using System.Collections.Concurrent;

namespace TorvaNia.ShopFloorInterface.Module.Areas.Inventory.Controllers
{
    /// <summary>
    /// Applies to every action here. Callers must authenticate through the device token scheme
    /// named here, since only that scheme is tried, and must satisfy the restock device permission
    /// policy.
    /// </summary>
    [Authorize(Policy = ShopfloorClaimValues.RestockDevicePermission, AuthenticationSchemes = TokenSecurityProvider.DeviceAuthentictionScheme_v1)]
    [Area("Inventory")]
    public class RestockController : BaseController
    {
        private readonly IRestockManager _restockService;
        private readonly IStorageManager _storageService;
        private readonly IItemFlowManager _itemFlowService;

        public RestockController(IRestockManager restockService, IStorageManager storageService, IItemFlowManager itemFlowService)
        {
            _restockService = restockService;
            _storageService = storageService;
            _itemFlowService = itemFlowService;
        }

        /// <summary>
        /// Display the list of ItemActions to be processde for restock (for a card reader) and the restock without order - List.cshtml
        /// </summary>
        public IActionResult List()
        {
            // No model is passed. The page gets its data through its $ctrl bindings, so this
            // action and the two below only serve markup, and a view change must keep the binding
            // names used there.
            return View();
        }

        /// <summary>
        /// Display the list of Item for a selected ItemAction to be restock - ItemLocations.cshtml
        /// </summary>
        public IActionResult ItemLocations()
        {
            return View();
        }

        /// <summary>
        /// Display the list of open storage with item to be restock - FillOpenStorage.cshtml
        /// </summary>
        public IActionResult FillOpenStorage()
        {
            return View();
        }
    }
}
