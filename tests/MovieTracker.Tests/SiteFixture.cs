using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MovieTracker.Infrastructure.Database;
using Xunit;

namespace MovieTracker.Tests;

/// <summary>
/// The real Program on a fresh PostgreSQL database for the run, with the TMDb stand-in from
/// stubs/ as its catalogue; the first catalogue seeding has finished before any test runs.
/// </summary>
public class SiteFixture : WebApplicationFactory<Program>, IAsyncLifetime
{
    public readonly string StubUrl = "http://127.0.0.1:" + FreePort();
    private readonly string _database = "movietracker_test_" + Guid.NewGuid().ToString("N")[..8];
    private Process? _stub;
    public const string AdminPassword = "Admin-Setting-7";

    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:DefaultConnection",
            $"Host=127.0.0.1;Port=5432;Database={_database};Username=postgres;Password=postgres");
        builder.UseSetting("Tmdb:BaseUrl", StubUrl + "/3");
        builder.UseSetting("Seed:AdminPassword", AdminPassword);
    }

    public async Task InitializeAsync()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "MovieTracker.sln")))
            root = Path.GetDirectoryName(root)!;
        string config = AppContext.BaseDirectory.Contains($"{Path.DirectorySeparatorChar}Release{Path.DirectorySeparatorChar}") ? "Release" : "Debug";
        _stub = Process.Start(new ProcessStartInfo("dotnet",
            $"{Path.Combine(root, "stubs", "TmdbStub", "bin", config, "net10.0", "TmdbStub.dll")} --urls {StubUrl}")
        { RedirectStandardOutput = true });
        using var probe = new HttpClient();
        for (int i = 0; i < 100 && !await Answers(probe, StubUrl + "/3/genre/movie/list?api_key=x"); i++)
            await Task.Delay(100);

        // Starts the host, whose background seeder fills the catalogue; wait for its record.
        using var scope = Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<MovieTrackerDbContext>();
        for (int i = 0; i < 600 && !await context.SeedHistories.AnyAsync(); i++)
            await Task.Delay(100);
    }

    private static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static async Task<bool> Answers(HttpClient client, string url)
    {
        try { return (await client.GetAsync(url)).IsSuccessStatusCode; }
        catch (HttpRequestException) { return false; }
    }

    public new async Task DisposeAsync()
    {
        using (var scope = Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<MovieTrackerDbContext>().Database.EnsureDeletedAsync();
        _stub?.Kill(true);
        await base.DisposeAsync();
    }

    /// <summary>Runs a query on a context of its own.</summary>
    public async Task<T> DbAsync<T>(Func<MovieTrackerDbContext, Task<T>> query)
    {
        using var scope = Services.CreateScope();
        return await query(scope.ServiceProvider.GetRequiredService<MovieTrackerDbContext>());
    }

    /// <summary>A client that keeps its cookies and does not follow redirects.</summary>
    public HttpClient NewClient() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>The antiforgery token of the form on the page at url.</summary>
    public static async Task<string> TokenAsync(HttpClient client, string url)
    {
        string html = await client.GetStringAsync(url);
        return Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
    }

    /// <summary>Posts a form, adding the antiforgery token of the page at tokenUrl when given.</summary>
    public static async Task<HttpResponseMessage> PostAsync(HttpClient client, string url, Dictionary<string, string> form, string? tokenUrl = null)
    {
        if (tokenUrl != null)
            form["__RequestVerificationToken"] = await TokenAsync(client, tokenUrl);
        return await client.PostAsync(url, new FormUrlEncodedContent(form));
    }

    /// <summary>Registers a new customer through the register form; the client is signed in.</summary>
    public async Task<(HttpClient Client, string UserName)> NewCustomerAsync(string password = "Secret1!")
    {
        var client = NewClient();
        string userName = "user" + Guid.NewGuid().ToString("N")[..8];
        var response = await PostAsync(client, "/Security/Account/Register", new()
        {
            ["FirstName"] = "First", ["LastName"] = "Last", ["Username"] = userName,
            ["Email"] = userName + "@example.com", ["Password"] = password, ["RepeatedPassword"] = password
        }, "/Security/Account/Register");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return (client, userName);
    }

    /// <summary>Signs the seeded admin in.</summary>
    public async Task<HttpClient> AdminAsync()
    {
        var client = NewClient();
        var response = await PostAsync(client, "/Security/Account/Login", new() { ["Username"] = "admin", ["Password"] = AdminPassword });
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        return client;
    }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }
