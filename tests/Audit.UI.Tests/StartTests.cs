/*
 * Checks sign-in and account flows against the Backend: TokenProvider's login, refusal and logout,
 * the NavMenu administration link by role, and the RestorePassword page. Each test gets its client
 * from Backend.SignIn, so requests go out on the HttpClient that carries the token. The reset
 * token comes from the link the Backend writes to its log.
 */
using System.Net;
using System.Security.Claims;
using Audit.UI.Pages.Auth;
using Audit.UI.Resources;
using Audit.UI.Services;
using Audit.UI.Shared.Components;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Xunit;

namespace Audit.UI.Tests;

public class StartTests
{
    [Fact]
    public async Task TokenProvider_signs_in_with_good_credentials_refuses_bad_ones_and_signs_out()
    {
        using var backend = new Backend();
        var (client, tokens) = await backend.SignIn("admin", "Admin123!");

        // The administrator's state carries the name and the ADMINISTRADOR role, and the client is
        // then allowed to reach "user".
        var state = await tokens.GetAuthenticationStateAsync();
        Assert.True(state.User.Identity.IsAuthenticated);
        Assert.Equal("admin", state.User.Identity.Name);
        Assert.Equal("ADMINISTRADOR", state.User.FindFirst(ClaimTypes.Role).Value);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("user")).StatusCode);

        // A wrong password yields a null token, and a malformed token makes Login return false.
        Assert.Null(await tokens.GetNewToken("admin", "wrong"));
        Assert.False(await tokens.Login("not.a.token"));

        // After Logout the state is anonymous and the same client gets 401, so the token is
        // removed from the client as well.
        await tokens.Logout();
        Assert.False((await tokens.GetAuthenticationStateAsync()).User.Identity.IsAuthenticated);
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("user")).StatusCode);
    }

    [Fact]
    public async Task NavMenu_shows_Administration_only_to_an_administrator()
    {
        using var backend = new Backend();
        foreach (var (user, password, expected) in new[] { ("empleado", "Empleado123!", false), ("admin", "Admin123!", true) })
        {
            var (client, _) = await backend.SignIn(user, password);
            using var ctx = TestSupport.Blazor(client);
            var menu = ctx.Render<NavMenu>();
            // UserInfo loads asynchronously and is read through the service type, so waiting for
            // this user's name keeps the menu from showing the previous user's links.
            menu.WaitForState(() => UserInfoService.UserInfo?.usuario == user);
            menu.Render();
            Assert.Contains("href=\"/account\"", menu.Markup);
            Assert.Equal(expected, menu.Markup.Contains("href=\"/admin\""));
        }
    }

    [Fact]
    public async Task RestorePassword_refuses_a_mismatch_and_sets_a_matching_password()
    {
        using var backend = new Backend();
        var (admin, _) = await backend.SignIn("admin", "Admin123!");
        // The reset email for empleado writes a link to the log, and the token is the link's last
        // path segment.
        await new UserInfoService(admin).SendResetPasswordEmail("empleado");
        var token = backend.LastResetLink().Split('/').Last();

        // Signing in as an unknown user leaves an anonymous client, and its TokenProvider is
        // registered as the page's ILoginService.
        var (client, tokens) = await backend.SignIn("nobody", "none");
        using var ctx = TestSupport.Blazor(client);
        ctx.Services.AddSingleton<ILoginService>(tokens);
        var page = ctx.Render<RestorePassword>(p => p.Add(x => x.Token, token));
        await TestSupport.Until(() => page.FindAll("input[type=password]").Count == 2);

        // With different entries the submit button is disabled. Submitting the form anyway shows
        // the mismatch message, and the new password still fails to sign in.
        page.FindAll("input[type=password]")[0].Change("Nueva123");
        page.FindAll("input[type=password]")[1].Change("Otra1234");
        Assert.True(page.Find("button[type=submit]").HasAttribute("disabled"));
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains("Las contraseñas no coinciden.", page.Markup));
        Assert.Null(await tokens.GetNewToken("empleado", "Nueva123"));

        // Once both entries match, the page navigates to /Login and the new password signs in.
        page.FindAll("input[type=password]")[1].Change("Nueva123");
        page.Find("form").Submit();
        await TestSupport.Until(() => ctx.Services.GetRequiredService<NavigationManager>().Uri.EndsWith("/Login"));
        Assert.NotNull(await tokens.GetNewToken("empleado", "Nueva123"));
    }
}
