/*
 * Starts the Blazor WebAssembly app. It mounts App and HeadOutlet, registers the HttpClient,
 * storage, the data services and the filter as scoped services, sets the chosen culture and then
 * runs the host. Each service that takes an HttpClient gets the same scoped instance, so the
 * bearer header TokenProvider sets reaches all of their calls.
 */
using System.Globalization;
using Audit.UI;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Cloudcrate.AspNetCore.Blazor.Browser.Storage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Radzen;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// ApiUrl from configuration wins; without it, the calls go to the app's own base address.
builder.Services.AddScoped(_ => new HttpClient { BaseAddress = new Uri(builder.Configuration["ApiUrl"] ?? builder.HostEnvironment.BaseAddress) });
builder.Services.AddScoped<LocalStorage>();
builder.Services.AddScoped<LocalStorageService>();
builder.Services.AddScoped<LanguageService>();
builder.Services.AddScoped<UserInfoService>();
builder.Services.AddScoped<ClientService>();
builder.Services.AddScoped<DocumentService>();
builder.Services.AddScoped<DashboardService>();
builder.Services.AddScoped<ReportingService>();
builder.Services.AddScoped<LiquidacionesService>();
builder.Services.AddScoped<RecuperacionIVAService>();
builder.Services.AddScoped<AguaService>();
builder.Services.AddScoped<LayoutService>();
builder.Services.AddScoped<Filter>();
builder.Services.AddScoped<TokenProvider>();
// Both resolve to the one TokenProvider, so logging in and the authentication state share the same
// token and header.
builder.Services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<TokenProvider>());
builder.Services.AddScoped<ILoginService>(sp => sp.GetRequiredService<TokenProvider>());
builder.Services.AddRadzenComponents();
builder.Services.AddLocalization();
builder.Services.AddAuthorizationCore();

var host = builder.Build();

// The texts come in the language the user chose (local storage "language").
host.Services.GetRequiredService<LanguageService>();
// Set before RunAsync so the first render and resource lookups already use the chosen culture.
var culture = await LanguageService.GetcultureInfo();
CultureInfo.DefaultThreadCurrentCulture = culture;
CultureInfo.DefaultThreadCurrentUICulture = culture;

await host.RunAsync();
