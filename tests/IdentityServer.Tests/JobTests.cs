using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Text.Json;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace IdentityServer.Tests;

/// <summary>
/// One test per job, each requested on the running identity server.
/// </summary>
[Collection("IdentityServer")]
public sealed class JobTests
{
    private readonly IdentityServerFixture _server;

    public JobTests(IdentityServerFixture server)
    {
        _server = server;
    }

    /// <summary>
    /// Each of the three hosts must name itself as issuer. Its key set must hold exactly one RSA
    /// key, and that key's x5t must be the base64url SHA-1 thumbprint of the fixture's certificate.
    /// </summary>
    [Fact]
    public async Task DiscoveryDocumentAndKeys_NameEachHostsIssuerAndTheRunsCertificate()
    {
        using var client = IdentityServerFixture.NewClient();
        foreach (var host in new[] { _server.Admin, _server.ShopFloor, _server.Management })
        {
            using var discovery = JsonDocument.Parse(await client.GetStringAsync(host + "/.well-known/openid-configuration"));
            Assert.Equal(host, discovery.RootElement.GetProperty("issuer").GetString());
            Assert.Equal(host + "/connect/token", discovery.RootElement.GetProperty("token_endpoint").GetString());

            using var keys = JsonDocument.Parse(await client.GetStringAsync(discovery.RootElement.GetProperty("jwks_uri").GetString()));
            // Assert.Single fails as soon as a second key is published next to the run's
            // certificate.
            var key = Assert.Single(keys.RootElement.GetProperty("keys").EnumerateArray());
            Assert.Equal("RSA", key.GetProperty("kty").GetString());
            Assert.Equal(Base64UrlEncoder.Encode(_server.Certificate.GetCertHash()), key.GetProperty("x5t").GetString());
        }
    }

    [Fact]
    public async Task TokenForAConfiguredClient_IsSignedWithTheRunsCertificateForTheRequestedScope()
    {
        using var client = IdentityServerFixture.NewClient();
        using var response = await client.PostAsync(_server.Admin + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "client_credentials",
            ["client_id"] = "tasks_client",
            ["client_secret"] = IdentityServerFixture.MasterKey,
            ["scope"] = "admin_portal_api"
        }));
        var body = await response.Content.ReadAsStringAsync();
        // The server output is appended to every failure message, so a refused request shows the
        // server's own log.
        Assert.True(response.IsSuccessStatusCode, body + _server.Output);

        var accessToken = JsonDocument.Parse(body).RootElement.GetProperty("access_token").GetString();
        // ValidateToken throws if the signature does not match the run's certificate or the issuer
        // is not the Admin host. The audience is checked below with Contains instead, so extra
        // audiences do not fail the test.
        new JwtSecurityTokenHandler().ValidateToken(accessToken, new TokenValidationParameters
        {
            ValidIssuer = _server.Admin,
            ValidateAudience = false,
            IssuerSigningKey = new X509SecurityKey(_server.Certificate)
        }, out var validated);
        // The cast holds because JwtSecurityTokenHandler hands back a JwtSecurityToken.
        var jwt = (JwtSecurityToken)validated;
        Assert.Equal("tasks_client", jwt.Payload["client_id"]);
        Assert.Contains(_server.Admin + "/resources", jwt.Audiences);
        Assert.Contains(jwt.Claims, x => x.Type == "scope" && x.Value == "admin_portal_api");
    }

    [Fact]
    public async Task ShopFloorServiceToken_OnPremiseRequestWithTheShippedCustomerSecret_CarriesTheCustomersClaims()
    {
        // As the shop-floor services ask for it on premise: the customer secret as client secret and, with the
        // customer and brand, in the query (the shipped settings' secret "local" and brand 1).
        using var client = IdentityServerFixture.NewClient();
        using var response = await client.PostAsync(_server.ShopFloor + "/connect/token?customerSecret=local&customerId=2&brandId=1", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "client_credentials",
            ["client_id"] = "vending_machines_client",
            ["client_secret"] = "local",
            ["scope"] = "shop_floor_interface_api"
        }));
        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, body + _server.Output);

        // ReadJwtToken only parses the token, so this test checks the claims and not the
        // signature.
        var jwt = new JwtSecurityTokenHandler().ReadJwtToken(JsonDocument.Parse(body).RootElement.GetProperty("access_token").GetString());
        // The expected values pair up with the claim types by position. Single throws if a claim
        // is missing or appears twice.
        Assert.Equal(new[] { "2", "1", "terminal" }, new[] { "cust_id", "brand_id", "cust_name" }.Select(x => jwt.Claims.Single(c => c.Type == x).Value));
        Assert.Contains(jwt.Claims, x => x.Type == "scope" && x.Value == "shop_floor_interface_api");
    }

    [Fact]
    public async Task ErrorPage_ShowsTheErrorOfARefusedAuthorizeRequest()
    {
        using var client = IdentityServerFixture.NewClient();
        // The redirect URI is not registered for the client, so the server answers with its error
        // page instead of the login.
        using var refused = await client.GetAsync(_server.ShopFloor + Helpers.AuthorizeUrl(_server.ShopFloor, "shop_floor_interface", "shop_floor_interface_api", null, "https://elsewhere.example/signin-oidc").Replace("/callback", ""));
        // A missing Location gives null here, which fails the assertion instead of throwing.
        Assert.StartsWith(_server.ShopFloor + "/home/error?errorId=", refused.Headers.Location?.ToString());

        using var page = await client.GetAsync(refused.Headers.Location);
        var html = await page.Content.ReadAsStringAsync();
        Assert.True(page.StatusCode == HttpStatusCode.OK, html + _server.Output);
        // The error is matched by its data-token attribute, not by the wording shown on the page.
        Assert.Contains("data-token=\"unauthorized_client\"", html);
    }

    [Fact]
    public async Task SamlLoginCallback_ForATenantWithoutACustomer_ShowsTheErrorPage()
    {
        using var client = IdentityServerFixture.NewClient();
        // Replacing the URL-encoded "tenant:acme" with "tenant:nobody" points the callback at a
        // tenant without a customer.
        var returnUrl = Helpers.AuthorizeUrl(_server.Admin, "admin_portal", "admin_portal_api", "adminportal").Replace("tenant%3Aacme", "tenant%3Anobody");
        // The return URL carries its own query, so it is escaped before being nested in this one.
        using var page = await client.GetAsync(_server.Admin + "/Saml/LoginCallback?returnUrl=" + Uri.EscapeDataString(returnUrl));
        var html = await page.Content.ReadAsStringAsync();
        Assert.True(page.StatusCode == HttpStatusCode.OK, html + _server.Output);
        Assert.Contains("data-token=\"ExternalLoginFailed\"", html);
    }

    [Fact]
    public async Task LoginAndLogoutPages_SignInOnceWithAWrongPasswordThenSignInAndOut()
    {
        using var client = IdentityServerFixture.NewClient();
        var returnUrl = Helpers.AuthorizeUrl(_server.Management, "management_portal", "management_portal_api", "managementportal");
        using var page = await client.GetAsync(_server.Management + "/Account/Login?returnUrl=" + Uri.EscapeDataString(returnUrl));
        var html = await page.Content.ReadAsStringAsync();
        Assert.True(page.StatusCode == HttpStatusCode.OK, html + _server.Output);
        Assert.Contains("name=\"Password\"", html);

        // Both attempts post from the same fetched login page. The wrong password must not spoil
        // the form for the second attempt.
        var wrong = await Helpers.PostLoginAsync(client, _server.Management, page, html, returnUrl, "operator", "wrong password");
        Assert.Contains("data-token=\"WrongUserNameOrPassword\"", await wrong.Content.ReadAsStringAsync());

        var signedIn = await Helpers.PostLoginAsync(client, _server.Management, page, html, returnUrl, "operator", IdentityServerFixture.Password);
        var signedInHtml = await signedIn.Content.ReadAsStringAsync();
        // The return URL holds several query parameters, so its '&' characters appear HTML-encoded
        // in the redirect link.
        Assert.Contains("id=\"redirect\" href=\"" + returnUrl.Replace("&", "&amp;"), signedInHtml);
        var session = IdentityServerFixture.Cookies(signedIn);
        Assert.Contains("idsrv=", session);

        using var logout = new HttpRequestMessage(HttpMethod.Get, _server.Management + "/Account/Logout");
        // The session from the sign-in is passed on explicitly as a Cookie header.
        logout.Headers.Add("Cookie", session);
        using var loggedOut = await client.SendAsync(logout);
        var loggedOutHtml = await loggedOut.Content.ReadAsStringAsync();
        Assert.True(loggedOut.StatusCode == HttpStatusCode.OK, loggedOutHtml + _server.Output);
        Assert.Contains("id=\"logged-out\"", loggedOutHtml);
    }

    [Fact]
    public async Task LoginPage_OnPremiseAdminPortal_ShowsTheLicenceInvalid_AndTheLicenceCheckRefusesTheSignIn()
    {
        using var client = IdentityServerFixture.NewClient();
        var returnUrl = Helpers.AuthorizeUrl(_server.AdminBehindProxy, "admin_portal", "admin_portal_api", "adminportal");
        using var request = new HttpRequestMessage(HttpMethod.Get, _server.AdminBehindProxy + "/Account/Login?returnUrl=" + Uri.EscapeDataString(returnUrl));
        // The forwarded scheme makes the request look like https to the host behind the proxy.
        request.Headers.Add("X-Forwarded-Proto", "https");
        using var page = await client.SendAsync(request);
        var html = await page.Content.ReadAsStringAsync();
        Assert.True(page.StatusCode == HttpStatusCode.OK, html + _server.Output);
        Assert.Contains("data-status=\"Invalid\"", html);

        using var answer = await Helpers.PostLoginAsync(client, _server.AdminBehindProxy, page, html, returnUrl, "jdoe", IdentityServerFixture.Password, behindProxy: true);
        var answerHtml = await answer.Content.ReadAsStringAsync();
        Assert.True(answer.StatusCode == HttpStatusCode.OK, answerHtml + _server.Output);
        // The refusal must carry both the data-token and the readable text.
        Assert.Contains("data-token=\"CustomerIsDisabled\"", answerHtml);
        Assert.Contains("Customer is disabled", answerHtml);
    }

    [Fact]
    public async Task ChangePasswordAndLicencePages_AfterASignInThatAsksForANewPassword()
    {
        using var client = IdentityServerFixture.NewClient();
        var host = _server.ShopFloorBehindProxy;
        var returnUrl = Helpers.AuthorizeUrl(host, "shop_floor_interface", "shop_floor_interface_api", "shopfloorinterface");
        using var page = await Helpers.SendAsync(client, HttpMethod.Get, host + "/Account/Login?returnUrl=" + Uri.EscapeDataString(returnUrl));
        var html = await page.Content.ReadAsStringAsync();
        Assert.True(page.StatusCode == HttpStatusCode.OK, html + _server.Output);

        using var signIn = await Helpers.PostLoginAsync(client, host, page, html, returnUrl, "jsmith", IdentityServerFixture.Password, behindProxy: true);
        // A user who must change the password is redirected to ChangePassword rather than to the
        // return URL.
        Assert.True(signIn.StatusCode == HttpStatusCode.Redirect, await signIn.Content.ReadAsStringAsync() + _server.Output);
        Assert.EndsWith("/Account/ChangePassword", signIn.Headers.Location!.ToString());
        var session = IdentityServerFixture.Cookies(signIn);

        using var changePage = await Helpers.SendAsync(client, HttpMethod.Get, host + "/Account/ChangePassword", session);
        var changeHtml = await changePage.Content.ReadAsStringAsync();
        Assert.True(changePage.StatusCode == HttpStatusCode.OK, changeHtml + _server.Output);
        // The form offers the "confirmed" result that is posted back below.
        Assert.Contains("value=\"confirmed\"", changeHtml);

        using var changed = await Helpers.SendAsync(client, HttpMethod.Post, host + "/Account/ChangePassword", session, new Dictionary<string, string>
        {
            ["Result"] = "confirmed",
            ["Password"] = "NewSecret2!",
            ["ReturnUrl"] = returnUrl,
            ["Url"] = "/shopfloorinterface/acme"
        });
        Assert.True(changed.StatusCode == HttpStatusCode.Redirect, await changed.Content.ReadAsStringAsync() + _server.Output);
        // After the change, the sign-in continues on the licence page before the return URL.
        Assert.EndsWith("/License", changed.Headers.Location!.ToString());
        // The password change has to be forwarded to the application API, which records the
        // request.
        Assert.Contains("POST /AccessControlDailyUse/UserViews/ChangePassword", _server.ApplicationApi.Requests);

        using var licence = await Helpers.SendAsync(client, HttpMethod.Get, host + "/License", session);
        var licenceHtml = await licence.Content.ReadAsStringAsync();
        Assert.True(licence.StatusCode == HttpStatusCode.OK, licenceHtml + _server.Output);
        Assert.Contains("<pre>Acceptable use policy</pre>", licenceHtml);
    }

    [Fact]
    public async Task LicenceAndPolicyPages_PolicyTakesABearerToken_LicencePageTheSignIn()
    {
        using var client = IdentityServerFixture.NewClient();
        using var licence = await client.GetAsync(_server.Admin + "/License");
        Assert.Equal(HttpStatusCode.Redirect, licence.StatusCode);
        // Without a session the licence page redirects to the login under the
        // "/adminportalidentity" path.
        Assert.Contains("/adminportalidentity/Account/Login", licence.Headers.Location!.ToString());

        using var anonymous = await client.GetAsync(_server.Admin + "/policies/aup");
        // The policy endpoint takes a bearer token, so an anonymous call gets 401 rather than a
        // redirect to the login.
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

        var token = await Helpers.CustomerTokenAsync(client, _server.Admin);
        using var request = new HttpRequestMessage(HttpMethod.Get, _server.Admin + "/policies/aup");
        request.Headers.Add("Authorization", "Bearer " + token);
        using var policy = await client.SendAsync(request);
        var text = await policy.Content.ReadAsStringAsync();
        Assert.True(policy.IsSuccessStatusCode, text + _server.Output);
        Assert.Contains("Acceptable use policy", text);
    }

    [Fact]
    public async Task ClientLogs_AreWrittenToTheServersLog()
    {
        using var client = IdentityServerFixture.NewClient();
        using var request = new HttpRequestMessage(HttpMethod.Post, _server.ShopFloor + "/Logs/acme")
        {
            Content = new StringContent("[{\"Message\":\"scanner offline\",\"StackTrace\":\"at Scan()\",\"Date\":\"2026-01-01T00:00:00Z\",\"Level\":2}]", System.Text.Encoding.UTF8, "application/json")
        };
        request.Headers.Add("User-Agent", "Mozilla/5.0 Chrome/120.0");
        using var response = await client.SendAsync(request);
        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);

        // The log line names customer 1 and the "acme" segment of the path.
        Assert.True(await _server.LogShowsAsync("Client error for customer 1/acme"), _server.Output);
        // The output is read only after LogShowsAsync has found the log line.
        Assert.Contains("scanner offline", _server.Output);
    }

    [Fact]
    public async Task Health_AnswersOnEachHost()
    {
        using var client = IdentityServerFixture.NewClient();
        foreach (var host in new[] { _server.Admin, _server.ShopFloor, _server.Management })
        {
            using var health = JsonDocument.Parse(await client.GetStringAsync(host + "/Health/Check?strongCheck=true"));
            // Only the presence of "version" is checked, not the outcome of the strong check.
            Assert.True(health.RootElement.TryGetProperty("version", out _));
        }
    }
}
