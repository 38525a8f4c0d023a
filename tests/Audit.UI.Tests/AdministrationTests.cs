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
    /// <summary>
    /// The caller owns the backend and the context and must dispose both.
    /// </summary>
    private static async Task<(Backend, BunitContext, IRenderedComponent<RadzenDialog>, IRenderedComponent<Administration>)> Open()
    {
        var backend = new Backend();
        var (client, tokens) = await backend.SignIn("admin", "Admin123!");
        var ctx = TestSupport.Blazor(client);
        ctx.Services.AddSingleton<ILoginService>(tokens);
        var dialogs = ctx.Render<RadzenDialog>();
        var page = ctx.Render<Administration>();
        page.WaitForAssertion(() => Assert.Contains("empleado@daldanex.example", page.Markup));
        // The page's initial requests are dropped, so the counts below see only what the test
        // triggers.
        backend.Requests.Clear();
        return (backend, ctx, dialogs, page);
    }

    [Fact]
    public async Task Saving_sends_the_permissions_of_the_changed_user_only()
    {
        var (backend, ctx, dialogs, page) = await Open();
        using var _backend = backend;
        using var _ctx = ctx;

        // This expands the employee's detail row, where the permission checkboxes are.
        await page.InvokeAsync(() => page.FindAll("tr").First(r => r.TextContent.Contains("empleado@")).QuerySelector(".dxbl-grid-expand-btn").Click());
        await page.InvokeAsync(() => page.Find(".dxbl-grid-detail-row .permiso-container:nth-of-type(2) input").Change(true));
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent == "GUARDAR CAMBIOS").Click());

        // The save is done only when the PUT has gone out and the list has been fetched twice
        // after it.
        await TestSupport.Until(() => backend.Requests.Contains("PUT /user/UpdatePermisos") && backend.Requests.Count(r => r == "GET /user/GetAllUsers") == 2);
        // Only the changed permissions are sent, exactly once, and the user record itself is not
        // updated.
        Assert.Single(backend.Requests, r => r == "PUT /user/UpdatePermisos");
        Assert.DoesNotContain("PUT /user/UpdateUser", backend.Requests);
        // The employee signs in to read the permissions as the server stored them.
        var (client, _) = await backend.SignIn("empleado", "Empleado123!");
        var permisos = (await new UserInfoService(client).GetUserInfoAsync()).Permisos;
        Assert.True(permisos.AUDIT && permisos.RECUPERACION_IVA && !permisos.CCPP);

        dialogs.WaitForAssertion(() => Assert.Contains("Usuario modificado con éxito.", dialogs.Markup));
        // Closing the first dialog must bring the second message, which replaces the first.
        await dialogs.InvokeAsync(() => dialogs.FindAll("button").Last().Click());
        dialogs.WaitForAssertion(() => Assert.Contains("Los usuarios han sido actualizados con éxito.", dialogs.Markup));
        Assert.DoesNotContain("Usuario modificado con éxito.", dialogs.Markup);
    }

    [Fact]
    public async Task Creating_a_user_asks_for_the_required_fields_before_calling_the_back_end()
    {
        var (backend, ctx, dialogs, page) = await Open();
        using var _backend = backend;
        using var _ctx = ctx;

        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent == "CREAR USUARIO").Click());
        dialogs.WaitForAssertion(() => dialogs.Find("#nombre"));
        // The role starts on an option with an empty value, so a form with only a name and an
        // email is incomplete.
        Assert.Equal("", dialogs.Find("#rol option").GetAttribute("value"));
        dialogs.Find("#nombre").Change("Nora Nueva");
        dialogs.Find("#email").Change("nora@daldanex.example");
        dialogs.Find("form").Submit();

        dialogs.WaitForAssertion(() => Assert.Contains("Por favor, completa todos los campos obligatorios.", dialogs.Markup));
        // The check is local; CreateUser must never reach the back end.
        Assert.DoesNotContain(backend.Requests, r => r.Contains("CreateUser"));
    }

    [Fact]
    public async Task A_reset_link_whose_request_fails_is_not_reported_as_an_invalid_email()
    {
        var (backend, ctx, dialogs, page) = await Open();
        // The backend is not in a using, because it is disposed below on purpose.
        using var _ctx = ctx;

        // With the server gone, the reset request fails.
        backend.Dispose();
        await page.InvokeAsync(() => page.FindAll("tr").First(r => r.TextContent.Contains("empleado@")).QuerySelectorAll("button").First(b => b.TextContent.Contains("Cambiar")).Click());
        dialogs.WaitForAssertion(() => dialogs.FindAll("button").First(b => b.TextContent == "Ok"));
        await dialogs.InvokeAsync(() => dialogs.FindAll("button").First(b => b.TextContent == "Ok").Click());

        // WaitAsync throws a TimeoutException if the failure does not surface within 10 seconds,
        // so the failure is required.
        await ctx.Renderer.UnhandledException.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.DoesNotContain("Email inválido", dialogs.Markup);
    }
}
