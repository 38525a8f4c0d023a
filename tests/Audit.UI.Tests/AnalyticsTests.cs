using Audit.UI.Pages.Audit_Analytics;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Bunit;
using Xunit;

namespace Audit.UI.Tests;

public class AnalyticsTests
{
    private static Filter Group1 => new() { customers = new List<int> { 1, 2 }, Desde = new DateTime(2025, 1, 1), Hasta = new DateTime(2026, 12, 31) };

    [Fact]
    public async Task Settlements_of_the_chosen_companies_and_only_those_with_incidences_when_asked()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        // The instance is discarded; the static calls below rely on the client given here.
        _ = new LiquidacionesService(client);

        var all = (await LiquidacionesService.GetLiquidacionesAsync(Group1, false)).ToList();
        var withIssues = (await LiquidacionesService.GetLiquidacionesAsync(Group1, true)).ToList();

        Assert.All(all, l => Assert.Contains(l.idCliente, new[] { 1, 2 }));
        Assert.Contains(all, l => l.tieneIncidencias == false);
        Assert.Equal(all.Where(l => l.tieneIncidencias == true).Select(l => l.codigo), withIssues.Select(l => l.codigo));
        // For example, liquidado 100, tickets 70 and dietas 20 give diferencia 10.
        Assert.All(all, l => Assert.Equal(l.i_liquidado - (l.i_tickets + l.i_dietas), l.diferencia));
        // Customer 3 is outside the chosen group and has no settlements.
        Assert.Empty(await LiquidacionesService.GetLiquidacionesAsync(new Filter { customers = new List<int> { 3 }, Desde = Group1.Desde, Hasta = Group1.Hasta }, false));
    }

    [Fact]
    public async Task The_lines_of_a_settlement_add_up_to_its_tickets_and_narrow_to_incidences()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        _ = new LiquidacionesService(client);
        // A settlement with several documents makes the sums below cover more than one line.
        var settlement = (await LiquidacionesService.GetLiquidacionesAsync(Group1, true)).First(l => l.docs > 1);

        var lines = (await LiquidacionesService.GetDetalle(settlement.idCliente, settlement.codigo, false)).ToList();
        var issueLines = (await LiquidacionesService.GetDetalle(settlement.idCliente, settlement.codigo, true)).ToList();

        Assert.Equal(settlement.i_tickets, lines.Sum(l => l.importe));
        Assert.Equal(settlement.i_impacto, lines.Sum(l => l.impacto));
        // The lines are compared in order, so the filtered call must keep the order of the full
        // one.
        Assert.Equal(lines.Where(l => l.tieneIncidencias).Select(l => l.idDetalle), issueLines.Select(l => l.idDetalle));
        Assert.NotEmpty(issueLines);
    }

    [Fact]
    public async Task A_new_settlement_query_forgets_the_ticked_rows_so_the_download_holds_the_settlements_it_found()
    {
        var (backend, ctx, page) = await TestSupport.Query<Analytics>(Group1);
        using var _b = backend;
        using var _c = ctx;

        await page.InvokeAsync(() => page.FindAll(".dxbl-grid-table tbody tr")[0].QuerySelector(".rz-chkbox")!.Click());
        // The new query must drop the tick on the first row.
        await page.InvokeAsync(() => page.Find("form").SubmitAsync());
        var rows = await TestSupport.Download(ctx, page);
        // The download has a header row, hence the minus one.
        Assert.Equal((await LiquidacionesService.GetLiquidacionesAsync(Group1, true)).Count(), rows.Count - 1);
    }
}
