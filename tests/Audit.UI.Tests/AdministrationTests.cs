using Audit.UI.Pages;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;
using Xunit;

namespace Audit.UI.Tests;

public class AdministrationTests
{
    private static async Task<(Backend, BunitContext, IRenderedComponent<RadzenDialog>, IRenderedComponent<Administration>)> Open()
    {
        var backend = new Backend();
        var (client, tokens) = await backend.SignIn("admin", "Admin123!");
        var ctx = TestSupport.Blazor(client);
        ctx.Services.AddSingleton<ILoginService>(tokens);
        var dialogs = ctx.Render<RadzenDialog>();
        var page = ctx.Render<Administration>();
        page.WaitForAssertion(() => Assert.Contains("empleado@daldanex.example", page.Markup));
        backend.Requests.Clear();
        return (backend, ctx, dialogs, page);
    }

    [Fact]
    public async Task Saving_sends_the_permissions_of_the_changed_user_only()
    {
        var (backend, ctx, _, page) = await Open();
        using var _backend = backend;
        using var _ctx = ctx;

        await page.InvokeAsync(() => page.FindAll("tr").First(r => r.TextContent.Contains("empleado@")).QuerySelector(".dxbl-grid-expand-btn").Click());
        await page.InvokeAsync(() => page.Find(".dxbl-grid-detail-row .permiso-container:nth-of-type(2) input").Change(true));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent == "GUARDAR CAMBIOS").Click());

        await TestSupport.Until(() => backend.Requests.Contains("PUT /user/UpdatePermisos") && backend.Requests.Count(r => r == "GET /user/GetAllUsers") == 2);
        Assert.Single(backend.Requests, r => r == "PUT /user/UpdatePermisos");
        Assert.DoesNotContain("PUT /user/UpdateUser", backend.Requests);
        var (client, _) = await backend.SignIn("empleado", "Empleado123!");
        var permisos = (await new UserInfoService(client).GetUserInfoAsync()).Permisos;
        Assert.True(permisos.AUDIT && permisos.RECUPERACION_IVA && !permisos.CCPP);
    }

    [Fact]
    public async Task Creating_a_user_asks_for_the_required_fields_before_calling_the_back_end()
    {
        var (backend, ctx, dialogs, page) = await Open();
        using var _backend = backend;
        using var _ctx = ctx;

        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent == "CREAR USUARIO").Click());
        dialogs.WaitForAssertion(() => dialogs.Find("#nombre"));
        Assert.Equal("", dialogs.Find("#rol option").GetAttribute("value"));
        dialogs.Find("#nombre").Change("Nora Nueva");
        dialogs.Find("#email").Change("nora@daldanex.example");
        dialogs.Find("form").Submit();

        dialogs.WaitForAssertion(() => Assert.Contains("Por favor, completa todos los campos obligatorios.", dialogs.Markup));
        Assert.DoesNotContain(backend.Requests, r => r.Contains("CreateUser"));
    }
}
