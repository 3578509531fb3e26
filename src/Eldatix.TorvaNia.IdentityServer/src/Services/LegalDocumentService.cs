/*
 * Collects the legal documents to show for a brand, region, country and culture. Names in a
 * storage container are parsed into parts; if none fits the pattern, embedded resources under a
 * fixed namespace are parsed instead. The documents are grouped by their name part, and one best
 * match is chosen per group, where "-" in a part matches any value. The text of each chosen
 * document is then read from the container or from the assembly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Eldatix.TorvaNia.Configuration;
using Eldatix.TorvaNia.IdentityServer.Contracts.Services;
using Eldatix.TorvaNia.IdentityServer.Controllers.License;

namespace Eldatix.TorvaNia.IdentityServer.Services;

internal sealed class LegalDocumentService : ILegalDocumentService
{
    /// <summary>
    /// Prefix of the manifest resource names; it is stripped when parsing and added back when a
    /// resource is read.
    /// </summary>
    private const string LegalDocumentResourceNamespace = "Eldatix.TorvaNia.IdentityServer.Resources.LegalDocuments.";
    /// <summary>
    /// Container used both to list and to download the documents.
    /// </summary>
    private const string ContainerName = "sslegaldocuments";
    private readonly IStorageClient _storageClient;
    private readonly ILogger _logger;

    public LegalDocumentService(IStorageClient storageClient, ILogger<LegalDocumentService> logger)
    {
        _storageClient = storageClient;
        _logger = logger;
    }

    public async Task<LicenseDocument[]> GetLegalDocumentsAsync(TorvaNiaBrand brand, string region, string country, CultureInfo cultureInfo, CancellationToken cancellationToken)
    {
        var sBrand = brand.ToString();
        // The language part holds no hyphen, so culture "de-DE" is compared as "deDE".
        var language = cultureInfo.Name.Replace("-", string.Empty);

        var fileName = await _storageClient.List(ContainerName, cancellationToken);

        // File names follow brand_region_country_language_publishdate_name. Only names with at
        // least five underscores are taken. Split is limited to six parts, so any further
        // underscores stay in the name.
        var availableDocuments = fileName.Where(x => x.Count(a => a == '_') >= 5).Select(x =>
        {
            var info = x.Split('_', 6);
            return new LegalDocumentInfo
            {
                Type = LegalDocumentType.Blob,
                FileName = x,
                Brand = info[0],
                Region = info[1],
                Country = info[2],
                Language = info[3],
                PublishDate = info[4],
                Name = info[5]
            };
        });

        if (!availableDocuments.Any())
        {
            // Embedded resources are used only when the container gives no name with enough parts,
            // so blob and resource documents are never mixed.
            availableDocuments = typeof(LegalDocumentService).Assembly.GetManifestResourceNames().Where(x => x.StartsWith(LegalDocumentResourceNamespace)).Select(x =>
            {
                var file = x.Replace(LegalDocumentResourceNamespace, string.Empty);
                var info = file.Split('_', 6);
                return new LegalDocumentInfo
                {
                    Type = LegalDocumentType.Resource,
                    FileName = file,
                    Brand = info[0],
                    Region = info[1],
                    Country = info[2],
                    Language = info[3],
                    PublishDate = info[4],
                    Name = info[5]
                };
            });
        }

        // One entry is kept per distinct Name. In each group the candidates are sorted descending
        // as strings by publish date, region, country, language and brand. The first one that
        // matches every part, exactly ignoring case or through "-", is taken: for brand X, region
        // "eu", country "DE" and language "deDE", "-_eu_-_-_…" matches but "X_noneu_…" does not.
        var localDocs = availableDocuments
            .OrderBy(x => x.Name)
            .GroupBy(x => x.Name)
            .Select(x =>
            {
                var documentInfo = x.OrderByDescending(y => y.PublishDate).ThenByDescending(y => y.Region).ThenByDescending(y => y.Country).ThenByDescending(y => y.Language).ThenByDescending(y => y.Brand).FirstOrDefault(y =>
                    (string.Equals(y.Brand, sBrand, StringComparison.OrdinalIgnoreCase) || y.Brand == "-") &&
                    (string.Equals(y.Region, region, StringComparison.OrdinalIgnoreCase) || y.Region == "-") &&
                    (string.Equals(y.Country, country, StringComparison.OrdinalIgnoreCase) || y.Country == "-") &&
                    (string.Equals(y.Language, language, StringComparison.OrdinalIgnoreCase) || y.Language == "-")
                );
                // A group in which every document names another brand, region, country or language
                // has no match; because the query is deferred, this throws while the loop below
                // enumerates it.
                if (documentInfo == null)
                {
                    throw new InvalidOperationException("No fallback legal document found. Resouces must contain legal document with brand, region, country and language unspecified for every document type.");
                }

                return new
                {
                    documentInfo.Type,
                    documentInfo.FileName
                };
            });

        var result = new List<LicenseDocument>();
        foreach (var document in localDocs)
        {
            // Cancellation is checked before each document is read.
            cancellationToken.ThrowIfCancellationRequested();
            result.Add(new LicenseDocument
            {
                Id = document.FileName,
                Content = document.Type switch
                {
                    LegalDocumentType.Blob => await DownloadFromBlobContainerAsync(document.FileName, cancellationToken),
                    LegalDocumentType.Resource => GetFromResources(document.FileName),
                    _ => throw new InvalidOperationException($"Legal document type {document.Type} is not supported")
                }
            });
        }

        return result.ToArray();
    }

    private async Task<string> DownloadFromBlobContainerAsync(string fileName, CancellationToken cancellationToken)
    {
        try
        {
            // Any exception from the download or the read is caught, logged only at debug level,
            // and turned into a null result.
            using var storageStream = await _storageClient.Download(fileName, ContainerName, true, cancellationToken);
            using var streamReader = new StreamReader(storageStream);
            return await streamReader.ReadToEndAsync();
        }
        catch
        {
            _logger.LogDebug("Legal document '{Name}' not found in the cloud storage.", fileName);
        }

        return null;
    }

    private string GetFromResources(string fileName)
    {
        // The prefix is restored so the name matches the one GetManifestResourceNames returned.
        using var resourceStream = typeof(LegalDocumentService).Assembly.GetManifestResourceStream(LegalDocumentResourceNamespace + fileName);
        if (resourceStream == null)
        {
            _logger.LogDebug("Legal document '{Name}' not found in the resources", fileName);
            return null;
        }

        using var streamReader = new StreamReader(resourceStream);
        return streamReader.ReadToEnd();
    }

    /// <summary>
    /// Parts of one parsed file name, kept as the raw strings; all matching against the request
    /// happens in the selection query.
    /// </summary>
    private class LegalDocumentInfo
    {
        public LegalDocumentType Type { get; set; }
        public string FileName { get; set; }

        public string Brand { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string Language { get; set; }
        public string PublishDate { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Decides whether a document's content is downloaded from the container or read from the
    /// assembly.
    /// </summary>
    private enum LegalDocumentType
    {
        Blob,
        Resource
    }
}
