/*
 * Returns the acceptable use policy text to a bearer-authenticated caller, chosen by the caller's
 * locale and brand_id claims.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.License;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Policies;

[Authorize(AuthenticationSchemes = "ids.bearer")]
public sealed class PoliciesController : Controller
{
    private readonly ILicenseService _licenseService;

    public PoliciesController(ILicenseService licenseService)
    {
        _licenseService = licenseService;
    }

    [Route("policies/aup")]
    [HttpGet]
    public async Task<IActionResult> AcceptableUsePolicy()
    {
        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }

        // Both claims are read with FindFirst. Enum.Parse is case-sensitive, and it throws unless
        // brand_id names a TorvaNiaBrand member or gives its number.
        var languageCode = User.FindFirst("locale").Value;
        var brandId = User.FindFirst("brand_id").Value;

        var latestDoc = await _licenseService.GetAcceptableUsePolicyAsync(languageCode, Enum.Parse<TorvaNiaBrand>(brandId));

        return Ok(latestDoc.Content);
    }
}
