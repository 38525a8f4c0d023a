/*
 * Checks ReportingService.GetDataFechasAsync. One test uses a FakeHandler answer to check month
 * names and ordering in two languages. The other compares the date-tab sheet built from the
 * Backend's data with the documents for the same filter. Group1 returns a new filter for customers
 * 1 and 2 over 2025 to 2026 on each use.
 */
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Xunit;

namespace Audit.UI.Tests;

public class ReportsTests
{
    private static Filter Group1 => new() { customers = new List<int> { 1, 2 }, Desde = new DateTime(2025, 1, 1), Hasta = new DateTime(2026, 12, 31) };

    [Fact]
    public async Task GetDataFechasAsync_names_the_months_in_the_chosen_language_and_orders_them()
    {
        // The answer lists the months out of order and includes one row whose Mes is null.
        var handler = new FakeHandler((_, _) => FakeHandler.Json(
            "[{\"Año\":2025,\"Mes\":12,\"Empleado\":\"Ana\",\"CantidadTickets\":1,\"SumaImportes\":10.5}," +
            "{\"Año\":2025,\"Mes\":1,\"Empleado\":\"Ana\",\"CantidadTickets\":2,\"SumaImportes\":20}," +
            "{\"Año\":2025,\"Mes\":3,\"Empleado\":\"Luis\",\"CantidadTickets\":3,\"SumaImportes\":30}," +
            "{\"Año\":2025,\"Mes\":null,\"Empleado\":\"Luis\",\"CantidadTickets\":1,\"SumaImportes\":5}]"));
        _ = new ReportingService(handler.Client());

        TestSupport.UseLanguage("es-ES");
        var spanish = await ReportingService.GetDataFechasAsync(Group1);
        TestSupport.UseLanguage("en-US");
        var english = await ReportingService.GetDataFechasAsync(Group1);

        // The rows come back ordered with the null month first, then by month. MesText is the
        // two-digit month followed by its name in the current language, and a null month stays
        // null.
        Assert.Equal(new[] { null, "01 Enero", "03 Marzo", "12 Diciembre" }, spanish.Select(d => d.MesText));
        Assert.Equal(new[] { null, "01 January", "03 March", "12 December" }, english.Select(d => d.MesText));
        // The ticket counts follow that order: null 1, January 2, March 3, December 1.
        Assert.Equal(new int?[] { 1, 2, 3, 1 }, spanish.Select(d => d.CantidadTickets));
        // The sheet orders rows by employee, so after Ana's two rows the third body row is Luis's
        // row without a month, with an empty Mes cell.
        Assert.Equal(new[] { "Luis", "2025", "", "1", "5" }, TestSupport.ReadSheet(PivotHelper.Create(english))[3]);
        Assert.Equal("http://api.test/reporting/GetFecha", handler.Requests[0].Request.RequestUri.ToString());
    }

    [Fact]
    public async Task The_date_tab_download_holds_one_row_per_employee_and_month_with_its_figures()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        _ = new ReportingService(client);
        _ = new DocumentService(client);
        TestSupport.UseLanguage("es-ES");
        var data = await ReportingService.GetDataFechasAsync(Group1);

        var rows = TestSupport.ReadSheet(PivotHelper.Create(data));

        Assert.Equal(new[] { "Empleado", "Año", "Mes", "Cantidad de tickets", "Suma importe" }, rows[0]);
        var body = rows.Skip(1).ToList();
        Assert.Equal(data.Count, body.Count);
        // The body must already be sorted by employee and then year. No Mes cell starts with a
        // digit, unlike MesText.
        Assert.Equal(body.OrderBy(r => r[0]).ThenBy(r => r[1]).Select(r => r[0] + r[1]), body.Select(r => r[0] + r[1]));
        Assert.All(body, r => Assert.DoesNotMatch(@"^\d", r[2]));
        var tickets = await DocumentService.GetDocumentsAsync(Group1, false);
        // Ticket counts must add up to the number of documents, and amounts to their total
        // Importe, parsed with the invariant culture.
        Assert.Equal(tickets.Count(), body.Sum(r => int.Parse(r[3])));
        Assert.Equal(tickets.Sum(t => t.Importe), body.Sum(r => decimal.Parse(r[4], System.Globalization.CultureInfo.InvariantCulture)));
    }
}
