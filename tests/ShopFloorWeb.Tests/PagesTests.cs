using System.Net;
using Microsoft.AspNetCore.WebUtilities;
using Xunit;

namespace ShopFloorWeb.Tests;

/// <summary>
/// Each page of the running app, without sign-in: the pages behind [Authorize] challenge the shop-floor identity
/// server, the news feed answers anonymously.
/// </summary>
[Collection("ShopFloorWeb")]
public class PagesTests
{
    private readonly ShopFloorWebFixture _fixture;

    public PagesTests(ShopFloorWebFixture fixture)
    {
        _fixture = fixture;
    }

    private async Task<Dictionary<string, string>> ChallengeAsync(string path)
    {
        var response = await _fixture.Client.GetAsync(_fixture.AppUri + path);

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        var location = response.Headers.Location.ToString();
        Assert.StartsWith(_fixture.FakesUri + "/shopfloorinterfaceidentity/connect/authorize?", location);
        return QueryHelpers.ParseQuery(new Uri(location).Query).ToDictionary(x => x.Key, x => x.Value.ToString());
    }

    [Fact]
    public async Task HomeChallengesTheIdentityServerWithTenantAndTheThemeOfTheUri()
    {
        var query = await ChallengeAsync("/tools/Home/Index");

        Assert.Equal("shop_floor_interface", query["client_id"]);
        Assert.Equal("id_token token", query["response_type"]);
        Assert.Equal(_fixture.AppUri + "/127.0.0.1-signin-oidc", query["redirect_uri"]);
        Assert.Equal(new[] { "accessories_api", "notification_api", "openid", "profile", "roles", "shop_floor_interface_api" }, query["scope"].Split(' ').Order());
        Assert.Equal("tenant:tools theme:ProLog", query["acr_values"]);
        Assert.False(query.ContainsKey("prompt"));
    }

    [Fact]
    public async Task EmbedPagesChallengeAndPassTheLoginRetryAndErrorOn()
    {
        // A URI that no configured theme matches gets the theme of the single configured brand (1, ToolStation).
        var pdf = await ChallengeAsync("/c1/Embed/Pdf?x-selvovel-login-retry=2&x-selvovel-error=CorrelationError");
        Assert.Equal("tenant:c1 theme:ToolStation", pdf["acr_values"]);
        Assert.Equal("login", pdf["prompt"]);
        Assert.Equal("CorrelationError", pdf["error"]);

        var dxf = await ChallengeAsync("/c1/Embed/Dxf?x-selvovel-login-retry=1");
        Assert.False(dxf.ContainsKey("prompt"));
    }

    [Fact]
    public async Task NewsFeedShowsTheFeedAnonymously()
    {
        var address = Uri.EscapeDataString(_fixture.FakesUri + "/feed.xml");
        var response = await _fixture.Client.GetAsync($"{_fixture.AppUri}/c1/NewsFeed/Index?IsEnabled=true&Address={address}&DateTimeFormat=yyyy-MM-dd");
        var html = await response.Content.ReadAsStringAsync();

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("<title>Plant news</title>", html);
        Assert.Contains("<a href=\"http://127.0.0.1/news/1\" target=\"_blank\">Line 3 restarted</a>", html);
        Assert.Contains("<time>2026-12-07</time> ann@example.com", html);
        Assert.Contains("<div><b>Back</b> online</div>", html);
    }

    [Fact]
    public async Task NewsFeedShowsAFeedWithoutDescriptions()
    {
        var address = Uri.EscapeDataString(_fixture.FakesUri + "/plain-feed.xml");
        var html = await _fixture.Client.GetStringAsync($"{_fixture.AppUri}/c1/NewsFeed/Index?IsEnabled=true&Address={address}&DateTimeFormat=d");

        Assert.Contains("<title>Plant notes</title>", html);
        Assert.Contains(">Shift change</a>", html);
    }

    [Fact]
    public async Task NewsFeedTellsWhenTheFeedIsOffOrMissingAndRefusesIncompleteSettings()
    {
        async Task<string> Title(string query)
        {
            var html = await _fixture.Client.GetStringAsync($"{_fixture.AppUri}/c1/NewsFeed/Index?{query}");
            return html.Split("<title>")[1].Split("</title>")[0];
        }

        Assert.Equal("The news feed is disabled in the settings.", await Title($"IsEnabled=false&Address=x&DateTimeFormat=d"));
        var missing = Uri.EscapeDataString(_fixture.FakesUri + "/none.xml");
        Assert.Equal("The news feed is not available.", await Title($"IsEnabled=true&Address={missing}&DateTimeFormat=d"));

        var incomplete = await _fixture.Client.GetAsync($"{_fixture.AppUri}/c1/NewsFeed/Index?IsEnabled=true");
        Assert.Equal(HttpStatusCode.BadRequest, incomplete.StatusCode);
    }

    [Fact]
    public async Task NewsFeedReadsOnlyAWebAddress()
    {
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        File.WriteAllText(path, await _fixture.Client.GetStringAsync(_fixture.FakesUri + "/feed.xml"));
        try
        {
            var response = await _fixture.Client.GetAsync($"{_fixture.AppUri}/c1/NewsFeed/Index?IsEnabled=true&Address={Uri.EscapeDataString(path)}&DateTimeFormat=d");

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public async Task HealthCheckAnswersWithoutSignIn()
    {
        Assert.Equal("Healthy", await _fixture.Client.GetStringAsync(_fixture.AppUri + "/health/check"));
    }
}
