using System.Diagnostics;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Core;
using Eldatix.TorvaNia.ShopFloorInterface.Controllers;
using Eldatix.TorvaNia.ShopFloorInterface.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ShopFloorWeb.Tests;

/// <summary>
/// The home page's rules for a signed-in user (the controller is called with the claims the identity server gives):
/// the page it renders with the app's views, the device it picks (cookie, only device, remembered device), the backend
/// client's calls, and the device cookie that logout expires. The backend is the stand-in of the fixture, reached at
/// BaseUri as in the app.
/// </summary>
[Collection("ShopFloorWeb")]
public class HomeTests : IDisposable
{
    private static readonly CoreEventSource Log = new();
    private readonly ShopFloorWebFixture _fixture;
    private readonly string _baseUri;

    public HomeTests(ShopFloorWebFixture fixture)
    {
        _fixture = fixture;
        // The shared configuration is saved here and restored in Dispose, which also undoes the
        // change made at the unreachable-backend step.
        _baseUri = FrontEndApplicationConfiguration.Instance.BaseUri;
        FrontEndApplicationConfiguration.Instance.BaseUri = fixture.FakesUri + "/";
        // The fixture is shared by the whole collection, so its fake backend state is reset for
        // every test.
        fixture.Devices.Clear();
        fixture.BackendRequests.Clear();
        fixture.UserSettings = "";
        fixture.Unauthorized = false;
    }

    public void Dispose()
    {
        FrontEndApplicationConfiguration.Instance.BaseUri = _baseUri;
        _fixture.Unauthorized = false;
    }

    private HomeController Controller(string customer, string action, string deviceCookie = null)
    {
        var services = new ServiceCollection().AddLogging().AddHttpClient();
        // The views come from the app assembly so that ViewResult can render its real templates.
        services.AddControllersWithViews().AddApplicationPart(typeof(HomeController).Assembly);
        var diagnostics = new DiagnosticListener("ShopFloorWeb.Tests");
        // The listener is registered both as itself and as DiagnosticSource because view execution
        // resolves the latter.
        services.AddSingleton(diagnostics).AddSingleton<DiagnosticSource>(diagnostics);
        services.AddAuthentication().AddCookie("cookiesselectorscheme").AddCookie("oidcselectorscheme");
        var provider = services.BuildServiceProvider();
        var context = new DefaultHttpContext { RequestServices = provider };
        var appUri = new Uri(_fixture.AppUri);
        context.Request.Scheme = "http";
        context.Request.Host = new HostString(appUri.Host, appUri.Port);
        context.Request.Path = $"/{customer}/Home/{action}";
        if (deviceCookie != null)
            context.Request.Headers.Cookie = $"DeviceId_{customer}={deviceCookie}";
        context.User = new ClaimsPrincipal(new ClaimsIdentity(new[]
        {
            new Claim("access_token", "token-1"), new Claim("cust_name", customer), new Claim("cust_id", "7"),
            new Claim("name", customer + "\\ann"), new Claim("user_id", "u1"), new Claim("full_name", "Ann Smith"),
            new Claim("locale", "en-US"), new Claim("login_method", "UserNameAndPassword"),
        }, "test"));

        return new HomeController(new BackendClient(provider.GetRequiredService<IHttpClientFactory>()), Log)
        {
            ControllerContext = new ControllerContext
            {
                HttpContext = context,
                RouteData = new Microsoft.AspNetCore.Routing.RouteData(new Microsoft.AspNetCore.Routing.RouteValueDictionary { ["controller"] = "Home", ["action"] = action }),
                ActionDescriptor = new Microsoft.AspNetCore.Mvc.Controllers.ControllerActionDescriptor { RouteValues = { ["controller"] = "Home", ["action"] = action } }
            }
        };
    }

    private string[] Requests(string method) => _fixture.BackendRequests.Where(x => x.Method == method).Select(x => x.PathAndQuery).ToArray();

    [Fact]
    public async Task IndexTakesTheCookieDeviceAndLoadsThePageDataWithTheUsersToken()
    {
        // The apostrophe in the id checks the OData escaping: it is doubled inside the $filter
        // literal.
        _fixture.Devices["dev'7"] = "{\"Id\":\"dev'7\",\"IsLocked\":false,\"Name\":\"Cabinet 7\"}";
        _fixture.Devices["dev2"] = "{\"Id\":\"dev2\",\"IsLocked\":false}";
        var controller = Controller("c1", "Index", "dev'7");

        var result = Assert.IsType<ViewResult>(await controller.Index());

        Assert.Null(result.ViewName);
        // The count covers all of the customer's devices, not only the one picked.
        Assert.Equal(2, controller.ViewBag.DeviceCount);
        Assert.Equal("{\"Id\":\"dev'7\",\"IsLocked\":false,\"Name\":\"Cabinet 7\"}", controller.ViewBag.DeviceInfo);
        Assert.Equal("{\"Id\":\"recycle-1\"}", controller.ViewBag.RecycleLocation);
        Assert.True(controller.ViewBag.IsUpdateAvailable);
        Assert.Equal("{\"Language\":\"en\"}", controller.ViewBag.SettingsView);
        Assert.Equal("{\"CanPick\":true}", controller.ViewBag.AccessPermissionsView);
        Assert.Equal("[]", controller.ViewBag.CustomFields);
        Assert.Equal("{\"CustomerId\":7,\"CustomerName\":\"c1\",\"Theme\":\"ToolStation\"}", controller.ViewBag.CustomerView);
        Assert.Equal("Ann Smith", controller.ViewBag.UserView.FullName);
        Assert.Equal("ToolStation Shop Floor Interface", controller.ViewData["Title"]);
        Assert.Equal(_fixture.FakesUri + "/c1", controller.ViewBag.BaseHref);

        // Every backend call carries the user's access token from the claims.
        Assert.All(_fixture.BackendRequests, x => Assert.Equal("Bearer token-1", x.Authorization));
        Assert.Contains("/StockDailyUse/DeviceViews?$filter=Id eq 'dev''7'&$expand=StorageDevices($expand=StorageModules)", Requests("GET"));
        var recycle = Assert.Single(_fixture.BackendRequests, x => x.Method == "POST");
        // The recycle-list POST carries the picked device's id.
        Assert.Equal(("/StockDailyUse/StockLocations/LocationsForRecycleList", "dev'7"), (recycle.PathAndQuery, recycle.DeviceId));
    }

    [Fact]
    public async Task IndexRendersThePageWithItsTemplatesAndThePageData()
    {
        _fixture.Devices["dev1"] = "{\"Id\":\"dev1\",\"IsLocked\":false}";
        var controller = Controller("c1", "Index");
        var body = new MemoryStream();
        controller.Response.Body = body;

        await (await controller.Index()).ExecuteResultAsync(controller.ControllerContext);

        var html = Encoding.UTF8.GetString(body.ToArray());
        Assert.Contains("<title>ToolStation Shop Floor Interface</title>", html);
        Assert.Contains(".constant('deviceInfoPayload', {\"Id\":\"dev1\",\"IsLocked\":false})", html);
        var templates = Regex.Matches(html, "<script type=\"text/ng-template\" id=\"[^\"]+\">(.*?)</script>", RegexOptions.Singleline);
        // The page embeds 25 Angular templates, and none of them may be empty.
        Assert.Equal(25, templates.Count);
        Assert.All(templates, x => Assert.NotEmpty(x.Groups[1].Value.Trim()));
    }

    [Fact]
    public async Task IndexWithoutCookieTakesTheOnlyDeviceElseTheRememberedOneUnlessLocked()
    {
        _fixture.Devices["solo"] = "{\"Id\":\"solo\",\"IsLocked\":false}";
        var only = Controller("c1", "Index");
        await only.Index();
        Assert.Equal("{\"Id\":\"solo\",\"IsLocked\":false}", only.ViewBag.DeviceInfo);
        Assert.Equal("solo", Assert.Single(_fixture.BackendRequests, x => x.Method == "POST").DeviceId);

        _fixture.BackendRequests.Clear();
        // Now there are two devices, so the only-device rule no longer applies.
        _fixture.Devices["locked"] = "{\"Id\":\"locked\",\"IsLocked\":true}";
        _fixture.UserSettings = "{\"RememberLastDevice\":true,\"LastDeviceId\":\"locked\"}";
        var locked = Controller("c1", "Index");
        await locked.Index();
        // A remembered but locked device is not picked. The page then has no device info and an
        // empty recycle location, and makes no POST.
        Assert.Null(locked.ViewBag.DeviceInfo);
        Assert.Equal("", locked.ViewBag.RecycleLocation);
        Assert.DoesNotContain(_fixture.BackendRequests, x => x.Method == "POST");

        _fixture.BackendRequests.Clear();
        _fixture.UserSettings = "{\"RememberLastDevice\":true,\"LastDeviceId\":\"solo\"}";
        var remembered = Controller("c1", "Index");
        await remembered.Index();
        // With RememberLastDevice set, the remembered unlocked device is picked.
        Assert.Equal("{\"Id\":\"solo\",\"IsLocked\":false}", remembered.ViewBag.DeviceInfo);
        Assert.Equal("solo", Assert.Single(_fixture.BackendRequests, x => x.Method == "POST").DeviceId);
    }

    [Fact]
    public async Task IndexLogsOutWhenTheBackendRefusesTheTokenAndShowsTheErrorWhenItFails()
    {
        _fixture.Unauthorized = true;
        var refused = Assert.IsType<RedirectToActionResult>(await Controller("c1", "Index").Index());
        // A 401 from the backend redirects to Logout instead of rendering the page.
        Assert.Equal(nameof(HomeController.Logout), refused.ActionName);

        // A backend that cannot be reached fails the page load.
        _fixture.Unauthorized = false;
        // Nothing listens on port 1 of the loopback address, so the backend cannot be reached.
        FrontEndApplicationConfiguration.Instance.BaseUri = "http://127.0.0.1:1/";
        var failing = Controller("c1", "Index");
        var result = Assert.IsType<ViewResult>(await failing.Index());
        Assert.Equal("Error", result.ViewName);
        Assert.Equal("The shop floor interface could not be loaded.", failing.ViewBag.ErrorMessage);
    }

    [Fact]
    public async Task LogoutExpiresTheDeviceCookieOnThePathOfTheCustomersThemeUri()
    {
        var withCookie = Controller("tools", "Logout", "dev1");
        await withCookie.Logout();
        var cookie = withCookie.Response.Headers.SetCookie.Single(x => x.StartsWith("DeviceId_tools="));
        Assert.StartsWith("DeviceId_tools=; expires=", cookie);
        // The expired cookie is scoped to /tools/ with a trailing slash, and is marked secure and
        // samesite strict.
        Assert.EndsWith("; path=/tools/; secure; samesite=strict", cookie);

        var withoutCookie = Controller("tools", "Logout");
        await withoutCookie.Logout();
        // Without a device cookie, logout writes no expiring cookie.
        Assert.DoesNotContain(withoutCookie.Response.Headers.SetCookie, x => x.StartsWith("DeviceId_"));
    }
}
