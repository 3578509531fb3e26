using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

namespace IdentityServer.Tests;

/// <summary>
/// Starts the identity server's own program once (dotnet Eldatix.TorvaNia.IdentityServer.dll) with
/// its three hosts on 127.0.0.1, on PostgreSQL, with a token-signing certificate made for the run
/// in the current user's certificate store. The program creates its tables; the fixture adds one
/// customer and user to the admin-portal and management tables, and that customer and a second one
/// of the shipped settings' brand (1) to the shop-floor views.
/// </summary>
public sealed class IdentityServerFixture : IDisposable
{
    public const string MasterKey = "test-master-key";
    public const string CustomerSecret = "acme-secret";
    public const string Password = "Secret1!";

    public static readonly string ConnectionString = Environment.GetEnvironmentVariable("IDENTITYSERVER_TEST_DB")
        ?? "Host=127.0.0.1;Port=5432;Database=identityserver;Username=identityserver;Password=identityserver";

    private readonly Process _process;
    private readonly Process _proxiedProcess;
    private readonly Process _proxiedShopFloorProcess;
    private readonly ApplicationApiStandIn _applicationApi;
    private readonly StringBuilder _output = new();
    private readonly X509Certificate2 _certificate;
    private readonly string _storage;

    public IdentityServerFixture()
    {
        try
        {
            _certificate = CreateSigningCertificate();
            ResetDatabase();

            var storage = _storage = Directory.CreateTempSubdirectory("ids-storage").FullName;
            Admin = $"https://127.0.0.1:{FreePort()}/adminportalidentity";
            ShopFloor = $"https://127.0.0.1:{FreePort()}/shopfloorinterfaceidentity";
            Management = $"https://127.0.0.1:{FreePort()}/managementportalidentity";

            // The sign-in pages need https (their antiforgery cookie is Secure only): Kestrel serves it
            // with the run's certificate, through its own configuration.
            var tlsCertificate = Path.Combine(storage, "tls.pfx");
            File.WriteAllBytes(tlsCertificate, _certificate.Export(X509ContentType.Pfx, "tls"));

            _process = StartServer(new Dictionary<string, string>
            {
                ["Kestrel__Certificates__Default__Path"] = tlsCertificate,
                ["Kestrel__Certificates__Default__Password"] = "tls"
            }, new[] { ("AdminPortal", Admin), ("ShopFloorInterface", ShopFloor), ("ManagementPortal", Management) }, storage);

            WaitUntilStarted(_process, Admin, ShopFloor, Management);
            Seed();

            // The admin portal once more, as behind a reverse proxy (Docker): the proxy's address is
            // the installation's base address, where the application API answers (a stand-in here).
            _applicationApi = new ApplicationApiStandIn();
            var exposedPort = FreePort();
            AdminBehindProxy = $"http://127.0.0.1:{exposedPort}/adminportalidentity";
            _proxiedProcess = StartServer(new Dictionary<string, string>
            {
                ["IDS_Global__IsDocker"] = "true",
                ["IDS_Global__DockerExposePort"] = exposedPort.ToString(),
                ["IDS_Global__ForwardedHostHeaderName"] = "X-Forwarded-Host",
                ["IDS_ShopFloorInterface__Connectivity__BaseUri"] = "",
                ["IDS_ManagementPortal__Connectivity__BaseUri"] = ""
            }, new[] { ("AdminPortal", _applicationApi.BaseUri + "/adminportalidentity") }, storage, AdminBehindProxy);

            exposedPort = FreePort();
            ShopFloorBehindProxy = $"http://127.0.0.1:{exposedPort}/shopfloorinterfaceidentity";
            _proxiedShopFloorProcess = StartServer(new Dictionary<string, string>
            {
                ["IDS_Global__IsDocker"] = "true",
                ["IDS_Global__DockerExposePort"] = exposedPort.ToString(),
                ["IDS_Global__ForwardedHostHeaderName"] = "X-Forwarded-Host",
                ["IDS_AdminPortal__Connectivity__BaseUri"] = "",
                ["IDS_ManagementPortal__Connectivity__BaseUri"] = ""
            }, new[] { ("ShopFloorInterface", _applicationApi.BaseUri + "/shopfloorinterfaceidentity") }, storage, ShopFloorBehindProxy);
            WaitUntilStarted(_proxiedProcess, AdminBehindProxy);
            WaitUntilStarted(_proxiedShopFloorProcess, ShopFloorBehindProxy);
    
        }
        catch
        {
            // A start that fails leaves no server or certificate behind.
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Starts the program with each given portal's addresses, database, signing certificate,
    /// master key and storage set through its IDS_ environment variables.
    /// </summary>
    private Process StartServer(Dictionary<string, string> environment, (string Section, string Uri)[] portals, string storage, string identityUri = null)
    {
        var bin = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/Eldatix.TorvaNia.IdentityServer/bin/Debug"));
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(bin, "Eldatix.TorvaNia.IdentityServer.dll")}\"")
        {
            WorkingDirectory = bin,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        foreach (var (section, uri) in portals)
        {
            var baseUri = uri[..uri.LastIndexOf('/')];
            start.Environment[$"IDS_{section}__Connectivity__BaseUri"] = baseUri;
            start.Environment[$"IDS_{section}__IdentityBaseUri"] = baseUri;
            start.Environment[$"IDS_{section}__Connectivity__SqlConnectionString"] = ConnectionString;
            start.Environment[$"IDS_{section}__Security__IdentityServerCertificateThumbprint"] = _certificate.Thumbprint;
            start.Environment[$"IDS_{section}__Security__MasterKey"] = MasterKey;
            start.Environment[$"IDS_{section}__Storage__Accounts__Storage__ConnectionString"] = storage;
        }

        foreach (var (name, value) in environment)
        {
            start.Environment[name] = value;
        }

        if (identityUri != null)
        {
            start.Environment[$"IDS_{portals[0].Section}__IdentityBaseUri"] = identityUri[..identityUri.LastIndexOf('/')];
        }

        var process = Process.Start(start)!;
        process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    public string Admin { get; }
    public string ShopFloor { get; }
    public string Management { get; }

    /// <summary>
    /// The admin portal's identity server as a reverse proxy reaches it (send X-Forwarded-Proto: https).
    /// </summary>
    public string AdminBehindProxy { get; }

    /// <summary>
    /// The shop floor's identity server as a reverse proxy reaches it (send X-Forwarded-Proto: https).
    /// </summary>
    public string ShopFloorBehindProxy { get; }

    public ApplicationApiStandIn ApplicationApi => _applicationApi;
    public X509Certificate2 Certificate => _certificate;

    public string Output
    {
        get { lock (_output) return _output.ToString(); }
    }

    /// <summary>
    /// Whether the servers' log shows the text within a few seconds (the log is written asynchronously).
    /// </summary>
    public async Task<bool> LogShowsAsync(string text)
    {
        for (var deadline = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < deadline; await Task.Delay(100))
        {
            if (Output.Contains(text, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A client that keeps cookies itself and accepts the run's self-signed server certificate.
    /// </summary>
    public static HttpClient NewClient() => new(new HttpClientHandler
    {
        AllowAutoRedirect = false,
        UseCookies = false,
        ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true
    });

    public void Dispose()
    {
        foreach (var process in new[] { _process, _proxiedProcess, _proxiedShopFloorProcess })
        {
            if (process != null && !process.HasExited)
            {
                process.Kill(entireProcessTree: true);
                process.WaitForExit(10000);
            }
        }

        _applicationApi?.Dispose();
        if (_storage != null)
        {
            Directory.Delete(_storage, true);
        }

        if (_certificate != null)
        {
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Remove(_certificate);
        }
    }

    private static X509Certificate2 CreateSigningCertificate()
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=IdentityServer.Tests", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);

        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(certificate);
        return certificate;
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static void ResetDatabase()
    {
        Execute("DROP SCHEMA IF EXISTS \"AccessControl\", \"Settings\", \"Stock\", \"Management\" CASCADE; DROP TABLE IF EXISTS \"__MigrationHistory\";");
    }

    private void WaitUntilStarted(Process process, params string[] hosts)
    {
        using var client = NewClient();
        var deadline = DateTime.UtcNow.AddSeconds(90);
        foreach (var host in hosts)
        {
            while (true)
            {
                try
                {
                    if (client.GetAsync(host + "/Health/Check").Result.StatusCode == HttpStatusCode.OK)
                    {
                        break;
                    }
                }
                catch (AggregateException)
                {
                }

                if (process.HasExited || DateTime.UtcNow > deadline)
                {
                    throw new InvalidOperationException("The identity server did not start:\n" + Output);
                }

                Thread.Sleep(250);
            }
        }

        // The hosts create their tables as they start.
        while (Scalar("SELECT count(*) FROM information_schema.tables WHERE table_schema IN ('AccessControl', 'Management')") < 10)
        {
            if (DateTime.UtcNow > deadline)
            {
                throw new InvalidOperationException("The identity server created no tables:\n" + Output);
            }

            Thread.Sleep(250);
        }
    }

    private static void Seed()
    {
        var now = DateTimeOffset.UtcNow;
        Execute("""
            INSERT INTO "AccessControl"."Customer" ("Id", "BrandId", "ShortName", "CloudBaseUrl", "Secret", "IsDisabled", "State", "CountryCode", "DistributorId", "IsTrial", "IsMaxOfflineTimeEnabled", "MessageToCustomer", "ApexClientId", "ApexSecret", "LegalDocumentsAccepted")
            VALUES (1, 0, 'acme', '', @secret, false, 2, 'DE', '', false, false, '', '', '', @now);
            INSERT INTO "AccessControl"."UserGroup" ("Id", "CustomerId", "Name", "HasERPAccess", "HasExternalAccess", "HasAdministratorAccess", "HasAdminPortalAccess", "IsDeleted")
            VALUES ('AccessControl.UserGroup.1', 1, 'Administrators', true, false, true, true, false);
            INSERT INTO "AccessControl"."User" ("Id", "CustomerId", "Name", "UserType", "Password", "Email", "UserName", "UserSurname", "Language", "IsLicenceAccepted", "ExternalId", "ResetPasswordDuringNextLogin", "TemporaryPassword", "IsLocked", "InvalidLoginAttempts", "UserGroupId", "IsDeleted", "Version", "ModifiedBy", "LastModified")
            VALUES ('AccessControl.User.1', 1, 'acme\jdoe', 0, @password, 'jdoe@example.com', 'John', 'Doe', 'en-US', true, '', false, '', false, 0, 'AccessControl.UserGroup.1', false, 1, 'test', @now);
            INSERT INTO "Management"."Customer" ("InternalId", "Id", "BrandId", "ShortName", "Secret", "IsDisabled", "ApexClientId", "ApexSecret")
            VALUES (1, 'Management.Customer.1', 0, 'acme', @secret, false, '', '');
            INSERT INTO "Management"."User" ("Id", "Name", "Password", "Email", "MobilePhone", "IsDeleted", "Version", "ModifiedBy", "LastModified")
            VALUES ('Management.User.1', 'operator', @password, 'operator@example.com', '', false, 1, 'test', @now);
            INSERT INTO "AccessControl"."CustomerSettingsView" ("Id", "CustomerId", "BrandId", "CustomerShortName", "CloudBaseUrl", "State", "IsTrial", "MessageToCustomer", "MimeType", "Content", "ApexClientId", "ApexSecret", "IsDeleted", "LegalDocumentsAccepted")
            VALUES ('Settings.CustomerSettings.1', 1, 0, 'acme', '', 2, false, '', '', ''::bytea, '', '', false, @now);
            INSERT INTO "AccessControl"."CustomerSettingsView" ("Id", "CustomerId", "BrandId", "CustomerShortName", "CloudBaseUrl", "State", "IsTrial", "MessageToCustomer", "MimeType", "Content", "ApexClientId", "ApexSecret", "IsDeleted", "LegalDocumentsAccepted")
            VALUES ('Settings.CustomerSettings.2', 2, 1, 'terminal', '', 2, false, '', '', ''::bytea, '', '', false, @now);
            INSERT INTO "AccessControl"."UserGroupView" ("Id", "CustomerId", "Name", "AccessPermissionsId", "HasAdministratorAccess", "HasShopFloorInterfaceAccess", "IsDeleted")
            VALUES ('AccessControl.UserGroup.2', 1, 'Operators', '', false, true, false);
            INSERT INTO "AccessControl"."UserView" ("Id", "CustomerId", "Name", "Password", "Email", "UserName", "UserSurname", "Language", "IsLicenceAccepted", "ResetPasswordDuringNextLogin", "IsLocked", "InvalidLoginAttempts", "UserGroupId", "AccessPermissionsId", "IsAclGenerated", "IsDeleted", "Version", "ModifiedBy", "LastModified")
            VALUES ('AccessControl.User.2', 1, 'acme\jsmith', @password, 'jsmith@example.com', 'Jane', 'Smith', 'en-US', false, true, false, 0, 'AccessControl.UserGroup.2', '', true, false, 1, 'test', @now);
            """,
            ("secret", Sha512(CustomerSecret)), ("password", Sha1(Password)), ("now", now));
    }

    public static string Sha1(string value) => Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(value)));

    public static string Sha512(string value) => Convert.ToBase64String(SHA512.HashData(Encoding.UTF8.GetBytes(value)));

    public static void Execute(string sql, params (string Name, object Value)[] parameters)
    {
        using var connection = new NpgsqlConnection(ConnectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value);
        }

        command.ExecuteNonQuery();
    }

    public static long Scalar(string sql)
    {
        using var connection = new NpgsqlConnection(ConnectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return Convert.ToInt64(command.ExecuteScalar());
    }

    /// <summary>
    /// The page's antiforgery token and the cookies the server set.
    /// </summary>
    public static (string Token, string Cookies) ReadForm(HttpResponseMessage response, string html)
    {
        var token = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        return (token, Cookies(response));
    }

    public static string Cookies(HttpResponseMessage response) =>
        string.Join("; ", response.Headers.TryGetValues("Set-Cookie", out var values) ? values.Select(x => x.Split(';')[0]) : Array.Empty<string>());
}

[CollectionDefinition("IdentityServer")]
public sealed class IdentityServerCollection : ICollectionFixture<IdentityServerFixture>
{
}
