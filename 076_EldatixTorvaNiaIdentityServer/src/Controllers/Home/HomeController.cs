using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Home;

[AllowAnonymous]
public sealed class HomeController : Controller
{
    private readonly IWebHostEnvironment _hostEnvironment;

    public HomeController(IWebHostEnvironment hostEnvironment) => _hostEnvironment = hostEnvironment;

    /// <summary>
    /// Returns 404 in every environment except Development, so the start page never appears in
    /// staging or production.
    /// </summary>
    public IActionResult Index()
        => _hostEnvironment.IsDevelopment() ? View() : NotFound();
}
