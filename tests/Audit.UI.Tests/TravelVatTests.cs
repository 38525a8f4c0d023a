/*
 * Tests the travel-expense VAT recovery page and the DashboardService queries behind it against a
 * signed-in administrator's back end. Each test signs in to a fresh Backend and then does one of
 * two things. It either renders GastosViaje in the bUnit context from TestSupport.Blazor, or it
 * constructs DashboardService over the client and calls its static queries directly. Group1 gives
 * both paths the same companies and dates, so the page and the direct queries see the same rows.
 */
using System.Globalization;
using Audit.UI.Pages.RecuperacionIVA.GastosViaje;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Audit.UI.Tests;

public class TravelVatTests
{
    /// <summary>
    /// Companies 1 and 2 over two whole years, the range for which the tests below expect two
    /// companies and more than one supplier type each.
    /// </summary>
    private static void Group1(Filter filter)
    {
        filter.InitializeAsync();
        filter.customers = new List<int> { 1, 2 };
        filter.Desde = new DateTime(2025, 1, 1);
        filter.Hasta = new DateTime(2026, 12, 31);
    }

    [Fact]
    public async Task The_evolution_tab_totals_the_recovered_percentage_of_all_its_rows()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        using var ctx = TestSupport.Blazor(client);
        var filter = ctx.Services.GetRequiredService<Filter>();
        Group1(filter);

        var page = ctx.Render<GastosViaje>();
        // WaitForAssertion retries Find until the form exists, because the page may not render it
        // on its first pass.
        page.WaitForAssertion(() => page.Find(".dxbl-tabs-content form"));
        await page.InvokeAsync(() => page.Find(".dxbl-tabs-content form").Submit());
        // The comparison below indexes rows 0 and 1, so the test waits for exactly two body rows
        // in the first grid.
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".dxbl-tabs-content .dxbl-grid-table")[0].QuerySelectorAll("tbody tr").Length));

        var rows = (await DashboardService.GetTableEvolucionDTO(filter, false)).ToList();
        // The footer must show the overall ratio, not the mean of the row percentages: rows 50/100
        // and 10/200 give 60 * 100 / 300 = 20, while averaging 50 and 5 gives 27.5.
        var expected = rows.Sum(r => r.IvaRecuperado).Value * 100 / rows.Sum(r => r.IvaRecuperable).Value;
        // If the row percentages were equal, the mean and the overall ratio could coincide and the
        // footer check would prove nothing.
        Assert.NotEqual(rows[0].PorcentajeRecuperado, rows[1].PorcentajeRecuperado);
        var footer = page.FindAll(".dxbl-tabs-content .dxbl-grid-table")[0].QuerySelector("tfoot").TextContent;
        // ApplyNumberFormat formats the expected value the way the page does, so the text match
        // does not depend on culture or decimal places.
        Assert.Contains(HelperService.ApplyNumberFormat(expected), footer);
    }

    [Fact]
    public async Task Each_company_VAT_row_is_the_sum_of_its_supplier_types()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        // Sets the localizer and culture, then hands DashboardService the signed-in client, which
        // its static queries use.
        TestSupport.UseLanguage("es-ES");
        _ = new DashboardService(client);
        var filter = new Filter();
        Group1(filter);

        var companies = (await DashboardService.GetTableIvaSociedadesDTO(filter, false)).ToList();
        var detail = (await DashboardService.GetTableIvaSociedadesDetailDTO(filter, false)).ToList();

        Assert.Equal(2, companies.Count);
        foreach (var company in companies)
        {
            var types = detail.Where(d => d.Sociedad == company.Sociedad).ToList();
            // With a single type per company, the sums below would only compare a row with itself.
            Assert.True(types.Count > 1);
            Assert.Equal(company.IvaRecuperable, types.Sum(t => t.IvaRecuperable));
            Assert.Equal(company.IvaRecuperado, types.Sum(t => t.IvaRecuperado));
            // The company percentage is recovered over recoverable times 100, rounded to two
            // decimals.
            Assert.Equal(Math.Round(company.IvaRecuperado.Value * 100 / company.IvaRecuperable.Value, 2), company.PorcentajeRecuperado);
        }
        Assert.Contains(detail, d => d.TipoProveedor == "Hoteles");
    }

    [Fact]
    public async Task A_company_row_expands_to_its_supplier_types_under_their_own_headers()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        using var ctx = TestSupport.Blazor(client);
        Group1(ctx.Services.GetRequiredService<Filter>());

        var page = ctx.Render<GastosViaje>();
        page.WaitForAssertion(() => page.Find(".dxbl-tabs-content form"));
        // The Sociedades tab is opened first, so the form submitted is that tab's.
        await page.InvokeAsync(() => page.FindAll(".dxbl-tabs-item").Single(t => t.TextContent == LanguageService.SOCIEDADES).Click());
        await page.InvokeAsync(() => page.Find(".dxbl-tabs-content form").SubmitAsync());
        page.WaitForAssertion(() => page.Find(".dxbl-tabs-content .dxbl-grid-expand-btn"));
        await page.InvokeAsync(() => page.Find(".dxbl-tabs-content .dxbl-grid-expand-btn").Click());

        // The expanded detail has its own header row, checked in column order.
        page.WaitForAssertion(() => Assert.Equal(
            new[] { LanguageService.GASTO, LanguageService.IVA_RECUPERABLE, LanguageService.IVA_RECUPERADO, LanguageService.PORCENTAJE_RECUPERADO },
            page.FindAll(".dxbl-grid-detail-row th").Select(th => th.TextContent.Trim())));
    }
}
