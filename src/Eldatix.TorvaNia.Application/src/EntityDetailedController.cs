/*
 * Adds error-report and detailed delete-failure handling on top of the generic entity controller
 * for one entity type. CreateErrorReport validates the posted ids through the error report service
 * and builds a report. It then exports the report to a stream and uploads that stream to blob
 * storage under the report's Id, in a fixed container. DownloadErrorReport later reads the same
 * container by that Id and returns the blob as an attachment, so the container name and the report
 * Id as blob key tie the two actions together. The delete-response overrides turn failed deletes
 * into detailed error responses, using message texts that each subclass supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.Domain.Model.ErrorReport;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure.Storage;
using Eldatix.TorvaNia.Infrastructure.UnitsOfWork;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Application
{
    /// <summary>
    /// Defines the server side entity controller containing all necessary action methods
    /// </summary>
    /// <typeparam name="TEntity"> Entity Type</typeparam>
    public abstract class EntityDetailedController<TEntity> : EntityController<TEntity> where TEntity : class, Domain.Model.IIdentifyableType, new()
    {
        /// <summary>
        /// Blob container used both for the upload in CreateErrorReport and for the download in
        /// DownloadErrorReport; both must use the same name, or a created report cannot be found
        /// when downloaded.
        /// </summary>
        protected const string ErrorReportContainerName = "sserrorreports";
        protected readonly IBlobClient BlobClient;

        /// <summary>
        /// Key of the id collection in the OData action parameters; it must equal the "ids"
        /// parameter that ModelBuilderExtensions declares for CreateErrorReport.
        /// </summary>
        internal const string CreateErrorReportIdsParameterName = "ids";
        /// <summary>
        /// Together with the next constant, matches the two required parameters declared for the
        /// DownloadErrorReport function.
        /// </summary>
        internal const string ReportIdParameterName = "reportId";
        internal const string FileNameParameterName = "fileName";

        private readonly IErrorReportExporter _errorReportExporter;
        private readonly IErrorReportService _errorReportService;

        /// <summary>
        /// Subclasses supply both texts: this one is used when more than one delete failed, and the
        /// singular one when exactly one failed.
        /// </summary>
        protected abstract string DeleteManyValidationMessage { get; }
        protected abstract string DeleteValidationMessage { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDetailedController{TEntity}"/> class.
        /// </summary>
        /// <param name="entityService"> Entity service</param>
        /// <param name="validationService"> Validation service </param>
        public EntityDetailedController(IUnitOfWorkConfigurator unitOfWorkConfigurator, IEntityService<TEntity> entityService, IEntityValidationService<TEntity> validationService,
                                        IErrorReportService errorReportService, IErrorReportExporter errorReportExporter, IBlobClient blobClient) :
                                        base(entityService, validationService, unitOfWorkConfigurator)
        {
            _errorReportService = errorReportService;
            _errorReportExporter = errorReportExporter;
            BlobClient = blobClient;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityDetailedController{TEntity}"/> class.
        /// </summary>
        /// <param name="entityService"> Entity service</param>
        /// <param name="validationService"> Validation service </param>
        public EntityDetailedController(IEntityService<TEntity> entityService, IEntityValidationService<TEntity> validationService,
                                        IErrorReportService errorReportService, IErrorReportExporter errorReportExporter, IBlobClient blobClient) :
            this(null, entityService, validationService, errorReportService, errorReportExporter, blobClient)
        {
        }

        [HttpPost]
        public async Task<IHttpActionResult> CreateErrorReport(ODataActionParameters parameters)
        {
            ModelState.ThrowIfNotValid();

            // Falls back to en-US when the principal carries no locale. The UI culture is set on
            // this thread so culture-dependent resources resolved while the report is built use
            // the user's language.
            var userLocale = Thread.CurrentPrincipal.GetLocale() ?? "en-US";
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(userLocale);

            // The casts assume the parameters arrive as a dictionary holding a string sequence
            // under "ids"; if that key is missing, the indexer throws KeyNotFoundException.
            var ids = (IEnumerable<string>)((Dictionary<string, object>)parameters)[CreateErrorReportIdsParameterName];

            // Materialized once, so validation and creation see the same array instead of
            // enumerating the parameter twice.
            var stringIds = ids.ToArray();
            var validationResult = _errorReportService.ValidateBeforeCreateReport(stringIds);
            // Only a critical result stops the request with 400; non-critical messages are dropped
            // and the report is still created.
            if (validationResult.IsCritical)
            {
                return BadRequest(validationResult.ToString());
            }

            var report = _errorReportService.CreateErrorReport(stringIds);
            // The export stream is disposed once the upload completes. The client receives the
            // report object, not the exported file.
            using (var stream = _errorReportExporter.ExportReport(report))
            {
                await BlobClient.UploadStreamAsync(report.Id, ErrorReportContainerName, stream);
            }

            return Ok(report);
        }

        [HttpGet]
        public async Task<HttpResponseMessage> DownloadErrorReport(string reportId, string fileName)
        {
            if (!ModelState.IsValid)
            {
                var bad = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(ModelState.ToString()) };
                return bad;
            }

            // Looks up the blob by report Id, the same key CreateErrorReport used for the upload.
            var blob = await BlobClient.DownloadToStream(reportId, ErrorReportContainerName, true);
            var stream = blob.BlobStream;
            // Rewinds so the response body starts at the first byte, whatever position the
            // download left behind.
            stream.Position = 0;

            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(stream, ConnectivitySettings.Instance.StreamContentBufferSize);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            // The file name comes from the caller, not from the blob, and is URL-encoded before it
            // goes into the Content-Disposition header.
            result.Content.Headers.ContentDisposition.FileName = HttpUtility.UrlEncode(fileName);
            // Advertises the full stream length; for example, a 2048-byte blob reports size 2048.
            result.Content.Headers.ContentDisposition.Size = stream.Length;
            return result;
        }

        protected override IHttpActionResult CreateDeleteManyResponse(IEnumerable<string> ids, IEnumerable<string> failedIds)
        {
            // Any failure raises a detailed error listing the failed ids. The last argument is
            // true only when every requested id failed: 3 ids with 3 failures gives true and the
            // plural message, while 3 ids with 1 failure gives false and the singular message.
            if (failedIds != null && failedIds.Any())
                Request.ThrowDetailedErrorResponse(failedIds, failedIds.Count() > 1 ? DeleteManyValidationMessage : DeleteValidationMessage,
                    ids.Count() == failedIds.Count());

            // Reached directly when failedIds is null or empty.
            return base.CreateDeleteManyResponse(ids, failedIds);
        }

        public override IHttpActionResult CreateDeleteResponse(string id, Domain.Model.Validation.EntityValidationResult validationResult = null)
        {
            // A NotFound message key maps to 404 before the critical check, so a missing entity is
            // not reported as a detailed failure.
            if (validationResult?.Messages?.Any(x=> x.MessageKey == "NotFound") == true)
                return NotFound();

            // A critical result for the single id is reported with the all-failed flag set to
            // true, since the only requested id failed.
            if (validationResult?.IsCritical == true)
                Request.ThrowDetailedErrorResponse(new[] { id }, DeleteValidationMessage, true);

            return base.CreateDeleteResponse(id, validationResult);
        }
    }
}
