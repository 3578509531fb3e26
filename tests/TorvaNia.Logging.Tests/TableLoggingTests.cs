using Azure.Data.Tables;
using Eldatix.TorvaNia.Logging;
using Microsoft.Extensions.Logging;
using TestSupport;
using Xunit;

namespace TorvaNia.Logging.Tests;

[Collection("Azurite")]
public class TableLoggingTests
{
    private readonly Azurite _azurite;

    public TableLoggingTests(Azurite azurite)
    {
        _azurite = azurite;
    }

    [Fact]
    public async Task LoggerWritesMessagesToTheDailyLogsTable()
    {
        using (var provider = AzureTableLoggingExtensions.GetTableStorageLoggerProvider("tests", _azurite.ConnectionString))
        {
            var logger = provider.CreateLogger("Orders");
            logger.LogWarning("Stock low for {Item}", "A-1");
            logger.LogError(new InvalidOperationException("boom"), "Import failed");

            // There is one log table per UTC day, named "Logs" followed by the date as yyyyMMdd.
            var table = new TableServiceClient(_azurite.ConnectionString).GetTableClient("Logs" + DateTimeOffset.UtcNow.ToString("yyyyMMdd"));
            var rows = new List<TableEntity>();
            // Rows are written in the background, so this polls every 500 ms, up to 60 times (30
            // s), until both rows are there.
            for (var attempt = 0; attempt < 60 && rows.Count < 2; attempt++)
            {
                await Task.Delay(500);
                try
                {
                    // Until the first write creates the day's table, the query fails with 404,
                    // which is ignored.
                    rows = table.Query<TableEntity>(x => x.GetString("EventSource") == "Orders").ToList();
                }
                catch (Azure.RequestFailedException ex) when (ex.Status == 404)
                {
                }
            }

            Assert.Equal(2, rows.Count);
            var warning = rows.Single(x => x.GetString("Severity") == "Warning");
            Assert.Equal("Stock low for A-1", warning.GetString("Message"));
            // The partition key starts with the application name given to the provider.
            Assert.StartsWith("tests-", warning.PartitionKey);
            var error = rows.Single(x => x.GetString("Severity") == "Error");
            Assert.Contains("Import failed", error.GetString("Message"));
            Assert.Contains("boom", error.GetString("Message"));
        }
    }

    [Fact]
    public void LongMessagesAreSplitIntoNumberedParts()
    {
        // 100 characters with a limit of 120 are expected as two halves of 50, each prefixed "n/m:
        // ". A short string stays whole, with no prefix.
        var parts = StringSplitter.Split(new string('x', 100), 120);

        Assert.Equal(new[] { "1/2: " + new string('x', 50), "2/2: " + new string('x', 50) }, parts);
        Assert.Equal(new[] { "short" }, StringSplitter.Split("short", 120));
    }
}
