/*
 * Receives a support request as a multipart form with a JSON part named data and an optional file
 * part. It fills missing sender details from the current principal and the request's device id,
 * validates the request and sends it as a support email. Missing customer information, critical
 * validation, send failures and security exceptions all end as 400 with a message, and success
 * returns 204. The uploaded stream is disposed on every path.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;
using Eldatix.TorvaNia.Stock.Services.Exceptions;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Application.Filters;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public sealed class SupportController : ApiController
    {
        private const string DataFieldName = "data";
        private const string FileFieldName = "file";

        private readonly ISupportService _supportService;
        private readonly ISupportValidationService _supportValidationService;

        public SupportController(ISupportService supportService, ISupportValidationService supportValidationService)
        {
            _supportService = supportService;
            _supportValidationService = supportValidationService;
        }

        [AllowAnonymous]
        [FormRateLimit]
        [HttpPost]
        public async Task<IHttpActionResult> Post()
        {
            var deviceId = Request.GetDeviceId();
            SupportContact data = null;
            Stream image = null;
            string imageMediaType = null;

            try
            {
                // Every part is buffered in memory, so the whole upload, image included, is held
                // in memory before validation starts.
                var provider = new MultipartMemoryStreamProvider();

                await Request.Content.ReadAsMultipartAsync(provider);

                foreach (var content in provider.Contents)
                {
                    // Content-Disposition names often arrive quoted, as "data", and trimming the
                    // quotes lets them match the constants. Parts with other names or no name are
                    // ignored, and a repeated part overwrites the earlier one.
                    var name = content.Headers.ContentDisposition?.Name?.Trim('"');

                    switch (name)
                    {
                        case DataFieldName:
                            data = JsonConvert.DeserializeObject<SupportContact>(await content.ReadAsStringAsync());
                            break;

                        case FileFieldName:
                            image = await content.ReadAsStreamAsync().ConfigureAwait(false);
                            imageMediaType = content.Headers.ContentType.MediaType;
                            break;
                    }
                }

                if (data != null)
                {
                    // Each field keeps its posted value and falls back to the principal only when
                    // null. The brand fallback uses Single, so it expects exactly one brand id on
                    // the principal and throws otherwise.
                    data.Brand = data.Brand ?? ((TorvaNiaBrand)Thread.CurrentPrincipal.GetBrandIds().Single()).ToString();
                    data.CustomerId = data.CustomerId ?? Thread.CurrentPrincipal.GetCustomerId();
                    data.ShortName = data.ShortName ?? Thread.CurrentPrincipal.GetCustomerShortName();
                    data.User = data.User ?? Thread.CurrentPrincipal.GetUserFullName() ?? Thread.CurrentPrincipal.GetUserName();
                    data.DeviceId = data.DeviceId ?? deviceId;
                }

                // This check comes after the fallbacks, so a request without a posted customer id
                // still passes when the principal supplies one. A missing data part also ends
                // here.
                if (data?.CustomerId == null)
                {
                    return BadRequest("SupportEmailMissingCustomerInformation");
                }

                Thread.CurrentPrincipal.EnsureCustomerIdClaimForService(data.CustomerId.Value);

                var validationResult = await _supportValidationService.ValidateBeforeSendSupportEmailAsync(data, image, imageMediaType);

                if (validationResult.IsCritical)
                {
                    return BadRequest(validationResult.ToString());
                }

                await _supportService.SendSupportEmailAsync(data, image, imageMediaType);

                return StatusCode(HttpStatusCode.NoContent);
            }
            catch (SupportEmailSendingException e)
            {
                return BadRequest(e.Message);
            }
            catch (SecurityException)
            {
                return BadRequest("SupportEmailMissingCustomerInformation");
            }
            finally
            {
                // Runs on every return path, including the early 400 responses, so the buffered
                // image stream is always released.
                image?.Dispose();
            }
        }
    }
}
