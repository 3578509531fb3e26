/*
 * Serves the shop floor page for signed-in users and handles their logout. Index reads the user's
 * claims, hands the access token to the backend client, and gets the app base URI, customer name
 * and theme from GetRequestInfo. It then picks a device from a per-customer cookie, a sole
 * registered device or the user's remembered device, and loads settings and permissions into
 * ViewBag for the view. Logout clears that device cookie through the same GetRequestInfo data,
 * then signs out of the cookie and OpenID Connect schemes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Core;
using Eldatix.TorvaNia.Core.Attributes;
using Eldatix.TorvaNia.Core.Helpers;
using Eldatix.TorvaNia.ShopFloorInterface.Services;
using TorvaNia.Core.Contracts;
using System.Security.Claims;
using System.Text.RegularExpressions;
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
using Newtonsoft.Json;

namespace Eldatix.TorvaNia.ShopFloorInterface.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Cookie names are this prefix, "_" and the customer name, so each customer keeps its own
        /// device in one browser; customer "plant1" uses "DeviceId_plant1".
        /// </summary>
        private const string DeviceIdCookiePrefix = "DeviceId";

        private readonly BackendClient _backendClient;
        private readonly CoreEventSource _logger;

        public HomeController(BackendClient backendClient, CoreEventSource logger)
        {
            _backendClient = backendClient;
            _logger = logger;
        }

        [Authorize]
        [HttpGet]
        [NoCache]
        public async Task Logout()
        {
            // Reads the cust_name claim through GetRequestInfo to build the cookie name, so that
            // claim must be present.
            RemoveDeviceCookie();
            // sign out with cookies first, so browser cookie removed
            await HttpContext.SignOutAsync("cookiesselectorscheme");
            // clears OpenID Connect identity
            await HttpContext.SignOutAsync("oidcselectorscheme");
        }

        private void RemoveDeviceCookie()
        {
            var (appUri, custId, _) = GetRequestInfo();

            var cookieKey = $"{DeviceIdCookiePrefix}_{custId}";

            if (Request.Cookies.ContainsKey(cookieKey) &&
                Uri.TryCreate(appUri, UriKind.Absolute, out Uri uri))
            {
                // remove backend context key, so next login goes again through the front door
                Response.Cookies.Append(
                    cookieKey,
                    "",
                    new CookieOptions()
                    {
                        Expires = DateTime.Now.AddDays(-1),
                        Path = $"{uri.AbsolutePath.TrimEnd('/')}/",
                        SameSite = SameSiteMode.Strict,
                        Secure = true
                    });
            }
        }

        [Authorize]
        [HttpGet]
        [NoCache]
        public async Task<IActionResult> Index()
        {
            // The access_token claim must exist, or .Value throws before any backend call.
            // SetContext receives the token before any backend request in this action.
            var accessToken = User.FindFirst(x => x.Type == "access_token").Value;

            _backendClient.SetContext(accessToken);

            var (appUri, custId, theme) = GetRequestInfo();

            // When no connection string is configured, one is built from the separate key,
            // ingestion endpoint and live endpoint settings.
            ViewData[nameof(FrontEndApplicationConfiguration.AppInsightsConnectionString)] =
                string.IsNullOrEmpty(FrontEndApplicationConfiguration.Instance.AppInsightsConnectionString) ?
                    $"InstrumentationKey={FrontEndApplicationConfiguration.Instance.AppInsightsKey};IngestionEndpoint={FrontEndApplicationConfiguration.Instance.AppInsightsIngestionEndpoint};LiveEndpoint={FrontEndApplicationConfiguration.Instance.AppInsightsLiveEndpoint}" :
                    FrontEndApplicationConfiguration.Instance.AppInsightsConnectionString;

            ViewBag.BaseHref = appUri;

            ViewBag.Theme = theme;

            ViewBag.Token = accessToken;

            // CustomerId comes from the numeric cust_id claim and CustomerName from cust_name.
            // This runs outside the try block, so a non-numeric cust_id throws here.
            ViewBag.CustomerView = JsonConvert.SerializeObject(new { CustomerId = int.Parse(User.FindFirst(x => x.Type == "cust_id").Value), CustomerName = custId, Theme = theme.ToString() });

            var fullName = User.FindFirst(x => x.Type == "full_name");

            ViewBag.UserView = new UserView()
            {
                Id = User.FindFirstValue("user_id"),
                Login = User.FindFirstValue("name"),
                FullName = fullName?.Value ?? User.Identity.Name,
                Email = User.FindFirst(x => x.Type == "email")?.Value,
            };
            ViewBag.IsServiceUser = User.FindFirstValue("user_type") == "Service";
            ViewBag.LoginMethod = User.FindFirst("login_method")?.Value;
            // Only this claim is matched on its type without regard to case.
            ViewBag.Locale = User.FindFirst(x => x.Type.ToLower() == "locale")?.Value;

            // Unknown and any theme not listed here get the generic title.
            switch (theme)
            {
                case TorvaNiaTheme.ToolStation:
                    ViewData["Title"] = "ToolStation Shop Floor Interface";
                    break;
                case TorvaNiaTheme.EldatixMitedorToolLogistics:
                    ViewData["Title"] = "Eldatix Mitedor ToolLogistics Shop Floor Interface";
                    break;
                case TorvaNiaTheme.ValviliaPoint:
                    ViewData["Title"] = "ValviliaPoint Shop Floor Interface";
                    break;
                case TorvaNiaTheme.ProLog:
                    ViewData["Title"] = "ProLog Shop Floor Interface";
                    break;
                case TorvaNiaTheme.SelvoVel:
                    ViewData["Title"] = "SELVOVEL Shop Floor Interface";
                    break;
                default:
                    ViewData["Title"] = "Shop Floor Interface";
                    break;
            }

            try
            {
                var cookieKey = $"{DeviceIdCookiePrefix}_{custId}";

                // Device selection goes in this order. A device id in the cookie is used first.
                // Otherwise, if exactly one device exists, that device is used. Otherwise the
                // user's remembered last device is used. A missing or locked device leaves
                // DeviceInfo unset. A cookie that names a locked device does not fall through to
                // the other choices.
                var deviceId = Request.Cookies.ContainsKey(cookieKey) ? Request.Cookies[cookieKey] : null;

                ViewBag.DeviceCount = await _backendClient.GetDevicesCountAsync();
                if (!string.IsNullOrEmpty(deviceId))
                {
                    var deviceInfo = await _backendClient.GetDeviceInfoAsync(deviceId);
                    if (deviceInfo != null && !deviceInfo.IsLocked)
                    {
                        ViewBag.DeviceInfo = JsonConvert.SerializeObject(deviceInfo);
                    }
                }
                else if (ViewBag.DeviceCount == 1)
                {
                    var devices = await _backendClient.GetDeviceListAsync();
                    var onlyDevice = devices?.FirstOrDefault();
                    if (onlyDevice != null && !onlyDevice.IsLocked)
                    {
                        // Only one, lets go for it.
                        deviceId = onlyDevice.Id;
                        ViewBag.DeviceInfo = JsonConvert.SerializeObject(onlyDevice);
                    }
                }
                else
                {
                    var userSettings = await _backendClient.GetUserSettings();
                    if (userSettings.RememberLastDevice)
                    {
                        var device = await _backendClient.GetDeviceInfoAsync(userSettings.LastDeviceId);
                        if (device != null && !device.IsLocked)
                        {
                            deviceId = userSettings.LastDeviceId;
                            ViewBag.DeviceInfo = JsonConvert.SerializeObject(device);
                        }
                    }
                }

                // These requests are all started before any is awaited, so they run concurrently.
                var settingsTask = _backendClient.GetSettingsViewAsync();
                var updateTask = _backendClient.GetIsUpdateAvailableAsync();
                var customFieldsTask = _backendClient.GetCustomFields();
                var accessPermissionsTask = _backendClient.GetAccessPermissionsViewAsync();

                // The recycle location is only requested once a device was chosen. Otherwise an
                // already completed empty-string task takes its place.
                var recycleLocationTask = string.IsNullOrEmpty(ViewBag.DeviceInfo)
                    ? Task.FromResult(string.Empty)
                    : _backendClient.GetRecycleLocation(deviceId);

                await Task.WhenAll(settingsTask, updateTask, recycleLocationTask, accessPermissionsTask);

                ViewBag.SettingsView = settingsTask.Result;
                ViewBag.IsUpdateAvailable = updateTask.Result;
                ViewBag.RecycleLocation = recycleLocationTask.Result;
                ViewBag.AccessPermissionsView = accessPermissionsTask.Result;
                ViewBag.CustomFields = customFieldsTask.Result;
            }
            catch (UnauthorizedAccessException exception)
            {
                _logger.Failure(exception);

                return RedirectToAction(nameof(Logout));
            }
            catch (Exception exception)
            {
                _logger.Failure(exception);
                ViewBag.ErrorMessage = ServerResources.InitialLoadFailed;

                return View("Error");
            }

            return View();
        }

        private (string appUri, string custId, TorvaNiaTheme theme) GetRequestInfo()
        {
            var custId = User.FindFirst(x => x.Type == "cust_name").Value;

            var url = RequestHelper.GetUri(Request).ToString();

            var theme = FrontEndApplicationConfiguration.Instance.UriThemes?.FirstOrDefault(x => new Regex(x.UriPart, RegexOptions.IgnoreCase).IsMatch(url));

            var appUri = theme != null
                ? new Regex(theme.UriPart, RegexOptions.IgnoreCase).Match(url).Value
                : !string.IsNullOrEmpty(FrontEndApplicationConfiguration.Instance.BaseUri)
                    ? FrontEndApplicationConfiguration.Instance.BaseUri.TrimEnd('/') + "/" + custId
                    : string.Empty;

            // Without a matching entry, the theme is the single configured brand cast to
            // TorvaNiaTheme, or Unknown when there are zero or several brands.
            var deviceSelectorTheme = theme?.Theme ?? (FrontEndApplicationConfiguration.Instance.Brands?.Count == 1 ?
                (TorvaNiaTheme)FrontEndApplicationConfiguration.Instance.Brands.Single() :
                TorvaNiaTheme.Unknown);

            return (appUri, custId, deviceSelectorTheme);
        }
    }
}
