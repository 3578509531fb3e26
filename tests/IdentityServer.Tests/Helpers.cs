using System.Text.Json;
using Xunit;

namespace IdentityServer.Tests;

internal static class Helpers
{
    /// <summary>
    /// An authorization request of a portal's browser client for the customer "acme", as the
    /// login page's return URL.
    /// </summary>
    public static string AuthorizeUrl(string host, string clientId, string scope, string applicationPath, string redirectUri = null) =>
        "/connect/authorize/callback?client_id=" + clientId + "&response_type=id_token%20token&scope=openid%20" + scope
        + "&redirect_uri=" + Uri.EscapeDataString(redirectUri ?? host[..host.LastIndexOf('/')] + "/" + applicationPath)
        + "&nonce=n1&state=s1&acr_values=" + Uri.EscapeDataString("tenant:acme");

    public static async Task<HttpResponseMessage> PostLoginAsync(HttpClient client, string host, HttpResponseMessage page, string html, string returnUrl, string userName, string password, bool behindProxy = false)
    {
        // The antiforgery token is only accepted together with the cookies of the page that issued
        // it.
        var (token, cookies) = IdentityServerFixture.ReadForm(page, html);
        using var post = new HttpRequestMessage(HttpMethod.Post, host + "/Account/Login")
        {
            Content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = token,
                ["ReturnUrl"] = returnUrl,
                ["Username"] = userName,
                ["Password"] = password
            })
        };
        // NewClient keeps no cookies, so they are sent by hand.
        post.Headers.Add("Cookie", cookies);
        if (behindProxy)
        {
            // The proxied hosts are plain http. This header marks the request as https, which the
            // Secure antiforgery cookie needs.
            post.Headers.Add("X-Forwarded-Proto", "https");
        }

        return await client.SendAsync(post);
    }

    public static async Task<JsonElement> TokenAsync(HttpClient client, string host, Dictionary<string, string> form)
    {
        using var response = await client.PostAsync(host + "/connect/token", new FormUrlEncodedContent(form));
        var body = await response.Content.ReadAsStringAsync();
        // A body that is not JSON is wrapped as {"error": body}, so callers always get an object.
        // Clone makes the element independent of the parsed document.
        return JsonDocument.Parse(body.StartsWith('{') ? body : JsonSerializer.Serialize(new { error = body })).RootElement.Clone();
    }

    /// <summary>
    /// A token of the tasks client signed in with the customer's secret: it carries the customer's claims.
    /// </summary>
    public static async Task<string> CustomerTokenAsync(HttpClient client, string host)
    {
        var token = await TokenAsync(client, host, new Dictionary<string, string>
        {
            ["grant_type"] = "client_credentials",
            ["client_id"] = "tasks_client",
            ["client_secret"] = IdentityServerFixture.CustomerSecret,
            ["scope"] = "admin_portal_api",
            ["acr_values"] = "tenant:acme"
        });
        // If the token is missing, the failure message shows the whole response.
        Assert.True(token.TryGetProperty("access_token", out var accessToken), token.ToString());
        return accessToken.GetString();
    }

    /// <summary>
    /// A request as a reverse proxy forwards it from https, with the given cookies and form.
    /// </summary>
    public static Task<HttpResponseMessage> SendAsync(HttpClient client, HttpMethod method, string uri, string cookies = null, Dictionary<string, string> form = null)
    {
        var request = new HttpRequestMessage(method, uri);
        request.Headers.Add("X-Forwarded-Proto", "https");
        if (!string.IsNullOrEmpty(cookies))
        {
            request.Headers.Add("Cookie", cookies);
        }

        if (form != null)
        {
            request.Content = new FormUrlEncodedContent(form);
        }

        return client.SendAsync(request);
    }
}
