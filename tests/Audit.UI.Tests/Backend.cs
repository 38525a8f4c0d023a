using Audit.UI.Services;
using Cloudcrate.AspNetCore.Blazor.Browser.Storage;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Audit.UI.Tests;

/// <summary>The back-end stand-in run in-process, with what it writes to its log kept (the reset links).</summary>
public class Backend : WebApplicationFactory<Program>
{
    /// <summary>
    /// This holds every formatted log message; LastResetLink reads the reset links from it.
    /// </summary>
    public List<string> Log { get; } = new();

    /// <summary>Every request that the clients made by SignIn sent, as "METHOD path".</summary>
    public List<string> Requests { get; } = new();

    /// <summary>
    /// The capture provider is added next to the default providers, so messages still reach them.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureLogging(l => l.AddProvider(new CaptureProvider(Log)));

    /// <summary>A client as the app makes it: one HttpClient, signed in through TokenProvider.</summary>
    public async Task<(HttpClient Client, TokenProvider Tokens)> SignIn(string user, string password)
    {
        // Requests go to the in-memory server through the Recorder, so they are logged before
        // being sent.
        var client = new HttpClient(new Recorder(Requests) { InnerHandler = Server.CreateHandler() }) { BaseAddress = new Uri("http://localhost/") };
        // Each sign-in gets its own empty storage, so tokens never leak between clients.
        var tokens = new TokenProvider(client, new LocalStorage(new BrowserStorage()));
        var result = await tokens.GetNewToken(user, password);
        // With wrong credentials the result is null, and the client comes back not signed in.
        if (result != null) await tokens.Login(result.Token);
        await tokens.GetAuthenticationStateAsync();
        return (client, tokens);
    }

    /// <summary>
    /// The link is the last space-separated word of the latest message holding "/resetpassword/";
    /// with no such message, Last throws.
    /// </summary>
    public string LastResetLink() => Log.Last(l => l.Contains("/resetpassword/")).Split(' ').Last();

    private class Recorder(List<string> requests) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Requests can arrive from concurrent calls, so the list is locked.
            lock (requests) requests.Add($"{request.Method} {request.RequestUri.PathAndQuery}");
            // As over the browser's fetch, no answer comes at once: the page renders before its first request returns.
            await Task.Yield();
            return await base.SendAsync(request, cancellationToken);
        }
    }

    private class CaptureProvider(List<string> log) : ILoggerProvider, ILogger
    {
        public ILogger CreateLogger(string categoryName) => this;
        public void Dispose() { }
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // The lock guards the list, because log calls can come from several threads.
            lock (log) log.Add(formatter(state, exception));
        }
    }
}

/// <summary>The browser's localStorage, for the code that reaches it through IJSRuntime.</summary>
public class BrowserStorage : IJSRuntime
{
    public Dictionary<string, string> Items { get; } = new();

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args)
    {
        object result = null;
        switch (identifier)
        {
            case "localStorage.getItem": result = Items.GetValueOrDefault((string)args[0]); break;
            case "localStorage.setItem": Items[(string)args[0]] = (string)args[1]; break;
            case "localStorage.removeItem": Items.Remove((string)args[0]); break;
        }
        // Any other identifier is ignored and gives null, as do setItem and removeItem.
        return ValueTask.FromResult((TValue)result);
    }

    /// <summary>
    /// The token is ignored; calls complete at once.
    /// </summary>
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args) => InvokeAsync<TValue>(identifier, args);
}
