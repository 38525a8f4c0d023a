/*
 * Drives the audit analytics page with bUnit against the in-process Backend, signed in as the
 * administrator, and checks its figures and tab grids against what DocumentService returns for the
 * same Filter. Open signs in, renders the page and waits until the "Documentos analizados" label
 * shows and no "blur" is left in the markup, so each test starts from a loaded page. The Filter
 * taken from the container is the instance the page submits. Changing its fields and then
 * submitting the tab form reruns the page's query with those values.
 */
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Audit.UI.Tests;

public class AuditDashboardTests
{
    /// <summary>
    /// Hands the Backend and context back to the caller, which must dispose both. The second wait
    /// matters because the label can render before the markup stops carrying "blur".
    /// </summary>
    private static async Task<(Backend, BunitContext, IRenderedComponent<Audit.UI.Pages.Audit_Analytics.Index>, Filter)> Open()
    {
        var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        var ctx = TestSupport.Blazor(client);
        var page = ctx.Render<Audit.UI.Pages.Audit_Analytics.Index>();
        page.WaitForAssertion(() => Assert.Contains("Documentos analizados", page.Markup));
        page.WaitForAssertion(() => Assert.DoesNotContain("blur", page.Markup));
        return (backend, ctx, page, ctx.Services.GetRequiredService<Filter>());
    }

    /// <summary>
    /// Keys each .dashboard-figure by its span text and maps it to its b text. ToDictionary throws
    /// if two figures share a label.
    /// </summary>
    private static Dictionary<string, string> Figures(IRenderedComponent<Audit.UI.Pages.Audit_Analytics.Index> page) =>
        page.FindAll(".dashboard-figure").ToDictionary(f => f.QuerySelector("span").TextContent, f => f.QuerySelector("b").TextContent);

    [Fact]
    public async Task Opening_the_dashboard_loads_this_month_incidence_totals_from_the_tickets()
    {
        var (backend, ctx, page, filter) = await Open();
        using var _b = backend;
        using var _c = ctx;
        // The page opens with customers 1 and 2 and Desde on the first day of the current month.
        // For example, any day in March gives 1 March.
        Assert.Equal(new[] { 1, 2 }, filter.customers);
        Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), filter.Desde);

        // Submitting from 1 January 2025 must raise the analysed count to 64 for the Backend's
        // data. The lines below recompute every figure from the same filter.
        filter.Desde = new DateTime(2025, 1, 1);
        await page.InvokeAsync(() => page.Find(".dxbl-tabs-content form").Submit());
        page.WaitForAssertion(() => Assert.Equal("64", Figures(page)["Documentos analizados"]));

        var withIssues = (await DocumentService.GetDocumentsAsync(filter, true)).ToList();
        var figures = Figures(page);
        // Employees is the count of distinct Empleado values among the onlyIssues documents.
        // Incidences sums each document's idIncidencias, so a ticket with three incidences adds
        // three.
        Assert.Equal(withIssues.Select(d => d.Empleado).Distinct().Count().ToString(), figures["Empleados con incidencias"]);
        Assert.Equal(withIssues.Sum(d => d.idIncidencias.Count).ToString(), figures["Incidencias detectadas"]);
        Assert.Equal((await DocumentService.GetDocumentsAsync(filter, false)).Count().ToString(), figures["Documentos analizados"]);
    }

    [Fact]
    public async Task The_economic_impact_tab_groups_the_tickets_impact_by_incidence()
    {
        var (backend, ctx, page, filter) = await Open();
        using var _b = backend;
        using var _c = ctx;
        filter.Desde = new DateTime(2025, 1, 1);

        // Tab 1 is clicked before the submit so that the grid filled by the query belongs to that
        // tab.
        await page.InvokeAsync(() => page.FindAll(".dxbl-tabs-item")[1].Click());
        await page.InvokeAsync(() => page.Find(".dxbl-tabs-content form").Submit());
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll(".dxbl-tabs-content .dxbl-grid-table > tbody > tr")));

        var tickets = (await DocumentService.GetDocumentsAsync(filter, true)).ToList();
        var incidences = (await DocumentService.GetTiposIncidenciasAsync(null)).ToDictionary(i => i.id, i => i.tipo);
        // Each incidence id of a ticket is mapped to its type name and carries the ticket's whole
        // Impacto. A ticket of impact 10 with incidences A and B, plus one of impact 5 with A,
        // gives A: 2 and 15, and B: 1 and 10, with amounts formatted and followed by " €".
        var expected = tickets.SelectMany(t => t.idIncidencias.Select(i => (Name: incidences[i.Value], t.Impacto)))
            .GroupBy(x => x.Name).ToDictionary(g => g.Key, g => (Count: g.Count().ToString(), Amount: HelperService.ApplyNumberFormat(g.Sum(x => x.Impacto)) + " €"));
        var rows = page.FindAll(".dxbl-tabs-content .dxbl-grid-table > tbody > tr").Select(r => r.QuerySelectorAll("td").Select(td => td.TextContent).ToArray()).ToList();
        Assert.Equal(expected.Count, rows.Count);
        foreach (var row in rows)
        {
            // Cells 1 to 3 hold the name, count and amount; cell 0 is not compared.
            Assert.Equal(expected[row[1]], (row[2], row[3]));
        }
        // The top-impact figure must be the name whose amount is largest once parsed back with
        // es-ES number rules after trimming the euro sign.
        Assert.Equal(expected.MaxBy(e => decimal.Parse(e.Value.Amount.TrimEnd('€', ' '), new System.Globalization.CultureInfo("es-ES"))).Key, Figures(page)["Incidencia de mayor impacto"]);
    }

    [Fact]
    public async Task The_sector_tab_groups_the_suppliers_by_sector_and_empties_for_a_period_without_expenses()
    {
        var (backend, ctx, page, filter) = await Open();
        using var _b = backend;
        using var _c = ctx;
        // Tab 5 is the sector tab. rows is a lambda so that each wait queries the grid afresh
        // instead of holding stale nodes.
        await page.InvokeAsync(() => page.FindAll(".dxbl-tabs-item")[5].Click());
        var rows = () => page.FindAll(".dxbl-tabs-content .dxbl-grid-table > tbody > tr");

        filter.Desde = new DateTime(2025, 1, 1);
        await page.InvokeAsync(() => page.Find(".dxbl-tabs-content form").Submit());
        page.WaitForAssertion(() => Assert.NotEmpty(rows()));

        (filter.Desde, filter.Hasta) = (new DateTime(2010, 1, 1), new DateTime(2010, 12, 31));
        await page.InvokeAsync(() => page.Find(".dxbl-tabs-content form").Submit());
        // No expenses fall in 2010, so the grid must clear rather than keep the 2025 rows.
        page.WaitForAssertion(() => Assert.Empty(rows()));
    }
}
