using Audit.Model.DTOs;
using Audit.UI.Pages;
using Audit.UI.Services;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Xunit;

namespace Audit.UI.Tests;

public class AccountTests
{
    [Fact]
    public async Task An_added_alert_comes_back_in_the_list_with_its_level_and_frequency_and_one_without_a_name_is_refused()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("empleado", "Empleado123!");
        // The labels asserted below are Spanish, so the language is fixed before the service is
        // used.
        TestSupport.UseLanguage("es-ES");
        var service = new UserInfoService(client);

        Assert.True(await service.AddAlertaAsync(new app_liquidaciones_alerta { nombre = "Taxis", idModo = 2, idTipo = 3 }));
        // An alert without a name makes AddAlertaAsync throw rather than return false, and it must
        // not be stored.
        await Assert.ThrowsAsync<HttpRequestException>(() => service.AddAlertaAsync(new app_liquidaciones_alerta { idModo = 1, idTipo = 1 }));

        var alert = Assert.Single(await service.GetAlertasInfoAsync());
        // The ids 2 and 3 sent above come back as the names of the mode and the type.
        Assert.Equal(("Taxis", "Empleado", "Resumen semanal"), (alert.nombre, alert.modo, alert.tipo));
    }

    [Fact]
    public async Task Choosing_a_language_on_the_account_page_is_what_GetcultureInfo_reads()
    {
        using var backend = new Backend();
        var (client, tokens) = await backend.SignIn("admin", "Admin123!");
        using var ctx = TestSupport.Blazor(client);
        var storage = new LocalStorageService(new BrowserStorage());
        ctx.Services.AddSingleton(storage);
        ctx.Services.AddSingleton(sp => new LanguageService(client, storage, sp.GetRequiredService<Microsoft.Extensions.Localization.IStringLocalizer<Audit.UI.Resources.Resource>>()));
        ctx.Services.AddSingleton<ILoginService>(tokens);

        var page = ctx.Render<Account>();
        // Both loads must finish before the culture is read; otherwise a late load could race the
        // change below.
        page.WaitForAssertion(() => Assert.Contains("Incidencias de hoteles", page.Markup));
        page.WaitForAssertion(() => Assert.Contains("Grupo Daldanex", page.Markup));
        Assert.Equal("es-ES", (await LanguageService.GetcultureInfo()).Name);

        // Changing the select stores the culture that GetcultureInfo reads and asks the browser to
        // reload through JS.
        await page.InvokeAsync(() => page.Find("select").Change("en-US"));

        Assert.Equal("en-US", (await LanguageService.GetcultureInfo()).Name);
        ctx.JSInterop.VerifyInvoke("reloadPage");

        // CustomLanguages starts its DOM observer when it renders and must disconnect it when it
        // is disposed.
        ctx.Render<Audit.UI.Shared.Components.CustomLanguages>();
        ctx.JSInterop.VerifyInvoke("observeDOMForInputChanges");
        await ctx.DisposeComponentsAsync();
        ctx.JSInterop.VerifyInvoke("disconnectObserver");
    }
}
