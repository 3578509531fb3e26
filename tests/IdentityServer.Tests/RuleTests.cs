using System.Net;
using Xunit;

namespace IdentityServer.Tests;

/// <summary>
/// The rules the jobs rest on: which host serves which portal, redirect URI validation, password
/// rules and the licence outcomes.
/// </summary>
[Collection("IdentityServer")]
public sealed class RuleTests
{
    private readonly IdentityServerFixture _server;

    public RuleTests(IdentityServerFixture server)
    {
        _server = server;
    }

    [Fact]
    public async Task AuthorizeRequest_GoesToTheLoginOnlyForARegisteredRedirectUri()
    {
        using var client = IdentityServerFixture.NewClient();
        using var registered = await client.GetAsync(_server.ShopFloor + Helpers.AuthorizeUrl(_server.ShopFloor, "shop_floor_interface", "shop_floor_interface_api", "shopfloorinterface").Replace("/callback", ""));
        Assert.Equal(HttpStatusCode.Redirect, registered.StatusCode);
        Assert.Contains("/shopfloorinterfaceidentity/Account/Login", registered.Headers.Location!.ToString());

        using var foreign = await client.GetAsync(_server.ShopFloor + Helpers.AuthorizeUrl(_server.ShopFloor, "shop_floor_interface", "shop_floor_interface_api", null, "https://elsewhere.example/signin-oidc").Replace("/callback", ""));
        Assert.DoesNotContain("/Account/Login", foreign.Headers.Location?.ToString() ?? string.Empty);
        Assert.True(await _server.LogShowsAsync("Invalid redirect_uri"), _server.Output);
    }

    [Fact]
    public async Task PasswordSignIn_TakesOnlyTheUsersPassword()
    {
        using var client = IdentityServerFixture.NewClient();
        var wrong = await Helpers.TokenAsync(client, _server.Management, PasswordGrant("operator", "wrong password"));
        Assert.Equal("Wrong password provided.", wrong.GetProperty("error_description").GetString());

        var right = await Helpers.TokenAsync(client, _server.Management, PasswordGrant("operator", IdentityServerFixture.Password));
        Assert.True(right.TryGetProperty("access_token", out _), right.ToString() + _server.Output);
    }

    [Fact]
    public async Task LoginPage_TakesOnlyTheUsersPassword_WhateverTheReturnUrlCarries()
    {
        using var client = IdentityServerFixture.NewClient();
        var returnUrl = Helpers.AuthorizeUrl(_server.Management, "management_portal", "management_portal_api", "managementportal") + "&SAMLUserAuthenticated=1";
        using var page = await client.GetAsync(_server.Management + "/Account/Login?returnUrl=" + Uri.EscapeDataString(returnUrl));
        var html = await page.Content.ReadAsStringAsync();
        Assert.True(page.StatusCode == HttpStatusCode.OK, html + _server.Output);

        using var wrong = await Helpers.PostLoginAsync(client, _server.Management, page, html, returnUrl, "operator", "wrong password");
        Assert.Contains("data-token=\"WrongUserNameOrPassword\"", await wrong.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Licence_OnPremiseAdminPortalWithoutALicence_RefusesEverySignInOfItsCustomer()
    {
        using var client = IdentityServerFixture.NewClient();
        var refused = await Helpers.TokenAsync(client, _server.Admin, PasswordGrant("acme\\jdoe", IdentityServerFixture.Password));
        Assert.Equal("Customer is disabled.", refused.GetProperty("error_description").GetString());
        Assert.True(await _server.LogShowsAsync("Customer 'acme' set to disabled because license is not available."), _server.Output);
    }

    private static Dictionary<string, string> PasswordGrant(string userName, string password) => new()
    {
        ["grant_type"] = "password",
        ["client_id"] = "erp_client",
        ["client_secret"] = IdentityServerFixture.MasterKey,
        ["scope"] = "admin_portal_api",
        ["username"] = userName,
        ["password"] = password,
        ["acr_values"] = "tenant:acme"
    };
}
