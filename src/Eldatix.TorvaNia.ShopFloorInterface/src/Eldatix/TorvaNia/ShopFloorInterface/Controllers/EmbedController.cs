/*
 * Supplies two views that require an authenticated user and carry the NoCache attribute, one for
 * PDF and one for DXF content. Only the PDF action passes data to its view: the caller's locale
 * claim.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Eldatix.TorvaNia.Core.Attributes;
using Eldatix.TorvaNia.ShopFloorInterface.Services;

namespace Eldatix.TorvaNia.ShopFloorInterface.Controllers
{
    public class EmbedController : Controller
    {
        private readonly BackendClient _backendClient;

        public EmbedController(BackendClient backendClient)
        {
            _backendClient = backendClient;
        }

        [Authorize]
        [HttpGet]
        [NoCache]
        public IActionResult Pdf()
        {
            // The claim type is compared in lower case, so "Locale" or "LOCALE" also match. If no
            // such claim exists, the view receives null.
            ViewBag.Locale = User.FindFirst(x => x.Type.ToLower() == "locale")?.Value;
            return View();
        }

        [Authorize]
        [HttpGet]
        [NoCache]
        public IActionResult Dxf()
        {
            return View();
        }
    }
}
