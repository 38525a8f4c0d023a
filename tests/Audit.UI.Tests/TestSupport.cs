using System.Globalization;
using System.Net;
using Audit.UI.Resources;
using Audit.UI.Services;
using Bunit;
using Microsoft.AspNetCore.Components;
using Radzen;
using Microsoft.Extensions.DependencyInjection;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Xunit;

// The services keep their HttpClient and the localizer in static fields: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Audit.UI.Tests;

public static class TestSupport
{
    /// <summary>Gives LanguageService the real localizer over the embedded texts, in the culture asked for.</summary>
    public static void UseLanguage(string culture)
    {
        // The defaults cover threads that start later, for example for async continuations. The
        // current values cover this thread.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture);
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
        var factory = new ResourceManagerStringLocalizerFactory(Options.Create(new LocalizationOptions()), NullLoggerFactory.Instance);
        // The localizer ends up in a static field, which makes static members such as SOCIEDAD
        // return text in this culture. The client and storage are null here.
        _ = new LanguageService(null, null, new StringLocalizer<Resource>(factory));
    }

    /// <summary>A bUnit context with the services the app registers for its pages, over the given client.</summary>
    public static BunitContext Blazor(HttpClient client)
    {
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        var ctx = new BunitContext();
        // Loose mode answers JS calls nobody set up with defaults instead of failing, and still
        // records them. Download reads the recorded saveAsFile call.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.AddAuthorization().SetAuthorized("user");
        UseLanguage("es-ES");
        ctx.Services.AddLocalization();
        ctx.Services.AddSingleton(client);
        ctx.Services.AddSingleton<UserInfoService>();
        ctx.Services.AddSingleton<LocalStorageService>();
        ctx.Services.AddSingleton<ClientService>();
        ctx.Services.AddSingleton<DocumentService>();
        ctx.Services.AddSingleton<DashboardService>();
        ctx.Services.AddSingleton<ReportingService>();
        ctx.Services.AddSingleton<LiquidacionesService>();
        ctx.Services.AddSingleton<RecuperacionIVAService>();
        ctx.Services.AddSingleton<AguaService>();
        ctx.Services.AddScoped<LayoutService>();
        // Filter is a singleton so a test can set the same instance the page reads.
        ctx.Services.AddSingleton<Audit.UI.Shared.Utilities.Filter>();
        ctx.Services.AddSingleton<Cloudcrate.AspNetCore.Blazor.Browser.Storage.LocalStorage>();
        ctx.Services.AddRadzenComponents();
        ctx.Services.AddSingleton(sp => new LanguageService(client, sp.GetRequiredService<LocalStorageService>(), sp.GetRequiredService<IStringLocalizer<Resource>>()));
        return ctx;
    }

    /// <summary>The page rendered over a signed-in administrator's back end, its form submitted with the given companies and dates
    /// (after what beforeSubmit does on the page).</summary>
    public static async Task<(Backend, BunitContext, IRenderedComponent<T>)> Query<T>(Audit.UI.Shared.Utilities.Filter values,
        Func<IRenderedComponent<T>, Task> beforeSubmit = null) where T : IComponent
    {
        var backend = new Backend();
        var (client, tokens) = await backend.SignIn("admin", "Admin123!");
        var ctx = Blazor(client);
        ctx.Services.AddSingleton<ILoginService>(tokens);
        ctx.Services.AddSingleton(tokens);
        var filter = ctx.Services.GetRequiredService<Audit.UI.Shared.Utilities.Filter>();
        // The values are assigned after InitializeAsync, so they are the ones the page sees.
        await filter.InitializeAsync();
        (filter.customers, filter.Desde, filter.Hasta) = (values.customers, values.Desde, values.Hasta);
        var page = ctx.Render<T>();
        page.WaitForAssertion(() => page.Find("button[type=submit]"));
        if (beforeSubmit != null) await beforeSubmit(page);
        await page.InvokeAsync(() => page.Find("form").SubmitAsync());
        // Returns only once the grid shows at least one body row.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".dxbl-grid-table tbody tr")));
        return (backend, ctx, page);
    }

    /// <summary>Clicks the page's download button and reads the sheet that it hands to saveAsFile.</summary>
    public static async Task<List<List<string>>> Download<T>(BunitContext ctx, IRenderedComponent<T> page) where T : IComponent
    {
        // The button is found by its localized text, so the language must already be set.
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains(LanguageService.DESCARGAR)).ClickAsync(new()));
        // The second saveAsFile argument is the workbook as base64.
        return ReadSheet(Convert.FromBase64String((string)ctx.JSInterop.Invocations["saveAsFile"].Single().Arguments[1]!));
    }

    /// <summary>Waits (up to ten seconds) for what the back end does outside any render.</summary>
    public static async Task Until(Func<bool> condition)
    {
        // At most 100 tries of 100 ms, about ten seconds. The final check turns a timeout into a
        // failed assertion.
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }

    /// <summary>The text of every cell of the first sheet, row by row.</summary>
    public static List<List<string>> ReadSheet(byte[] bytes)
    {
        using var document = SpreadsheetDocument.Open(new MemoryStream(bytes), false);
        var sheet = document.WorkbookPart.WorksheetParts.First().Worksheet.GetFirstChild<SheetData>();
        // A cell element without a value becomes "". Cells missing from the XML are not listed at
        // all.
        return sheet.Elements<Row>().Select(r => r.Elements<Cell>().Select(c => c.CellValue?.Text ?? "").ToList()).ToList();
    }
}

/// <summary>Answers every request with the handler's function and keeps the requests it saw.</summary>
public class FakeHandler : HttpMessageHandler
{
    private readonly Func<HttpRequestMessage, string, HttpResponseMessage> answer;
    public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new();

    public FakeHandler(Func<HttpRequestMessage, string, HttpResponseMessage> answer) => this.answer = answer;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read here as text so tests can parse it after the request completes. It is
        // null when there is no content.
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        Requests.Add((request, body));
        return answer(request, body);
    }

    public HttpClient Client() => new(this) { BaseAddress = new Uri("http://api.test/") };

    public static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = new StringContent(json) };
}
