/*
 * Serves the identity host's start page, which only Development shows, and the error page, which
 * looks up the error context by id and passes its message to a view-model builder.
 */
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;

namespace Eldatix.TorvaNia.IdentityServer.Controllers.Home;

/// <summary>
/// Both actions accept anonymous requests, so the error page can be shown to callers who are not
/// signed in.
/// </summary>
[AllowAnonymous]
public sealed class HomeController : Controller
{
    private readonly IWebHostEnvironment _hostEnvironment;
    /// <summary>
    /// Resolves an errorId to its error context; if that lookup yields null, the null-conditional
    /// in Error hands the builder a null message instead of throwing.
    /// </summary>
    private readonly IIdentityServerInteractionService _interaction;
    private readonly IIdentityViewModelBuilder _viewModelBuilder;

    public HomeController(IWebHostEnvironment hostEnvironment, IIdentityServerInteractionService interaction, IIdentityViewModelBuilder viewModelBuilder)
        => (_hostEnvironment, _interaction, _viewModelBuilder) = (hostEnvironment, interaction, viewModelBuilder);

    /// <summary>
    /// Returns 404 in every environment except Development, so the start page never appears in
    /// staging or production.
    /// </summary>
    public IActionResult Index()
        => _hostEnvironment.IsDevelopment() ? View() : NotFound();

    /// <summary>
    /// IdentityServer's error page (its UserInteraction.ErrorUrl, /home/error?errorId=...).
    /// </summary>
    public async Task<IActionResult> Error(string errorId)
        => View("Error", _viewModelBuilder.GetErrorViewModel((await _interaction.GetErrorContextAsync(errorId))?.Error));
}
