/*
 * Serves the news feed page over anonymous GET requests. It validates the query-bound settings
 * and, when the feed is enabled and its address is an absolute http or https URL, fetches the RSS
 * feed through the injected service and maps its items into view models. The page title shows the
 * feed title, a disabled notice or an unavailable notice. A theme picked from the request URL goes
 * to the view through ViewBag.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Core.Helpers;
using Eldatix.TorvaNia.Core.Services;
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
using Eldatix.TorvaNia.ShopFloorInterface.Services;
using Eldatix.TorvaNia.ShopFloorInterface.ViewModels;

namespace Eldatix.TorvaNia.ShopFloorInterface.Controllers;

public class NewsFeedController : Controller
{
    private readonly BackendClient                              _backendClient;
    private readonly RssFeedService                             _service;

    public NewsFeedController(RssFeedService service, BackendClient backendClient)
    {
        _service = service;
        _backendClient = backendClient;
    }

    [AllowAnonymous]
    [HttpGet]
    public IActionResult Index([FromQuery]NewsFeedSettingsViewModel settings)
    {
        if (!ModelState.IsValid)
        {
            return BadRequest(ModelState);
        }
        
        Core.Models.RssFeed? feed = null;
        try
        {
            if (settings.IsEnabled && !string.IsNullOrEmpty(settings.Address))
            {
                // Only an http or https address is read, as the news feed setting takes no other; a file
                // path or share is never opened.
                if (!Uri.TryCreate(settings.Address, UriKind.Absolute, out var address) || (address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps))
                {
                    return BadRequest();
                }
                feed = _service.GetRssFeed(settings.Address);
            }
            ViewData["Title"] = feed?.Title ?? ServerResources.NewsFeedDisabledInSettings;
        }
        catch
        {
            // Any exception while fetching leaves feed null, so the page still renders with no
            // items under this title.
            ViewData["Title"] = ServerResources.NewsFeedIsNotAvailable;
        }
        
        string url = RequestHelper.GetUri(Request).ToString();
        // Takes the first configured UriTheme whose UriPart, read as a case-insensitive regular
        // expression, matches the full request URL.
        UriTheme? uris = FrontEndApplicationConfiguration.Instance.UriThemes?.FirstOrDefault(x => new System.Text.RegularExpressions.Regex(x.UriPart, System.Text.RegularExpressions.RegexOptions.IgnoreCase).IsMatch(url));
        // With no match, exactly one configured brand is cast to the theme; two brands and no
        // match give TorvaNia.
        TorvaNiaTheme theme = uris?.Theme ?? (FrontEndApplicationConfiguration.Instance.Brands?.Count == 1 ? (TorvaNiaTheme)FrontEndApplicationConfiguration.Instance.Brands.Single() : TorvaNiaTheme.TorvaNia);
        ViewBag.Theme = theme;
        // A null feed yields an empty list. Authors are comma-joined names, falling back to email,
        // and each item links to its first link.
        return View(feed?.Items
            .Select(x => new NewsfeedViewItemModel
            {
                Title = x.Title,
                Description = new HtmlString(x.Description),
                Authors = string.Join(",",x.Authors?.Select(y => y.Name ?? y.Email) ?? Enumerable.Empty<string>()),
                PublicationDate = x.PublicationDate.ToString(settings.DateTimeFormat),
                Link = x.Links?.FirstOrDefault()?.AbsoluteUri
            }) ?? Enumerable.Empty<NewsfeedViewItemModel>());
    }

}
