/*
 * Tests the domestic, international and water-bill VAT pages and the services that feed them. Some
 * tests construct RecuperacionIVAService or AguaService over a signed-in client and call their
 * static queries directly. Others use TestSupport.Query, which signs in, fills the filter, renders
 * the page and submits its form. They then act on the rendered grid or compare what the page shows
 * with a direct query.
 */
using Audit.Model.DTOs;
using Audit.UI.Pages;
using Audit.UI.Pages.RecuperacionIVA;
using Audit.UI.Pages.RecuperacionIVA.GastosViaje;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Xunit;

namespace Audit.UI.Tests;

public class VatTests
{
    /// <summary>
    /// Each read builds a new Filter, so no test sees another's changes.
    /// </summary>
    private static Filter Group1 => new() { customers = new List<int> { 1, 2 }, Desde = new DateTime(2025, 1, 1), Hasta = new DateTime(2026, 12, 31) };

    [Fact]
    public async Task Domestic_and_international_invoices_are_told_apart_by_the_supplier_country_and_each_lists_its_tickets()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        TestSupport.UseLanguage("es-ES");
        _ = new RecuperacionIVAService(client);

        // The third argument picks the domestic (true) or international (false) invoices. The
        // assertions below require the two sets to be split by supplier country and share no
        // IdFactura.
        var domestic = (await RecuperacionIVAService.GetDocumentsAsync(Group1, false, true)).ToList();
        var international = (await RecuperacionIVAService.GetDocumentsAsync(Group1, false, false)).ToList();

        Assert.NotEmpty(domestic);
        Assert.NotEmpty(international);
        Assert.All(domestic, i => Assert.Equal("España", i.PaisProveedor));
        Assert.All(international, i => Assert.NotEqual("España", i.PaisProveedor));
        Assert.Empty(domestic.Select(i => i.IdFactura).Intersect(international.Select(i => i.IdFactura)));

        var invoice = domestic.First();
        var tickets = (await RecuperacionIVAService.GetDocumentsByFactura(invoice.IdFactura)).ToList();
        Assert.NotEmpty(tickets);
        // An invoice's tickets must add up to its amount and to its VAT.
        Assert.Equal(invoice.Importe, tickets.Sum(t => t.Importe));
        Assert.Equal(invoice.CuotaIVA, tickets.Sum(t => t.CuotaIVA));
    }

    [Fact]
    public async Task The_eye_on_each_ticket_of_an_international_invoice_opens_that_ticket()
    {
        var (backend, ctx, page) = await TestSupport.Query<Internacional>(Group1);
        // Query leaves the back end and the context open, and these declarations dispose them when
        // the test ends.
        using var _b = backend;
        using var _c = ctx;
        var opened = new List<object>();
        // Records the DocumentId parameter of every dialog opened, in order.
        ctx.Services.GetRequiredService<DialogService>().OnOpen += (_, _, parameters, _) => opened.Add(parameters["DocumentId"]);

        await page.InvokeAsync(() => page.Find(".dxbl-grid-expand-btn").Click());
        page.WaitForAssertion(() => Assert.True(page.FindAll(".dxbl-grid-detail-row tbody tr").Count > 1));
        // The first cell of each detail row holds the ticket id. It is boxed to object so the list
        // compares element by element with the captured parameters.
        var tickets = page.FindAll(".dxbl-grid-detail-row tbody tr").Select(r => (object)int.Parse(r.QuerySelector("td")!.TextContent)).ToList();
        // Rows are found again before each click because a render can replace them. Each call is
        // awaited, so i still holds the current index.
        for (var i = 0; i < tickets.Count; i++)
            await page.InvokeAsync(() => page.FindAll(".dxbl-grid-detail-row tbody tr")[i].QuerySelectorAll("svg").Last().Click());

        Assert.Equal(tickets, opened);
        var unknown = new DocumentDTO { id = 999999 };
        // An id the back end does not know must leave the checkbox unticked.
        await page.InvokeAsync(() => page.Instance.RevisadoChanged(true, unknown));
        Assert.False(unknown.Revisado);
    }

    [Fact]
    public async Task On_the_domestic_page_a_refused_review_is_unticked_and_an_invoice_that_cannot_be_fetched_is_reported()
    {
        var (backend, ctx, page) = await TestSupport.Query<Nacional>(Group1);
        using var _b = backend;
        using var _c = ctx;
        var unknown = new DocumentDTO { id = 999999 };
        await page.InvokeAsync(() => page.Instance.RevisadoChanged(true, unknown));
        Assert.False(unknown.Revisado);

        var titles = new List<string>();
        ctx.Services.GetRequiredService<DialogService>().OnOpen += (title, _, _, _) => titles.Add(title);
        ctx.Render<Pdf>(p => p.Add(x => x.DocumentId, 999999).Add(x => x.esFactura, true));
        // The error dialog opens outside any render, so Until polls for up to ten seconds.
        await TestSupport.Until(() => titles.Contains("Error"));
    }

    [Fact]
    public async Task A_new_water_bill_query_forgets_the_ticked_rows_so_the_download_holds_the_bills_it_found()
    {
        var (backend, ctx, page) = await TestSupport.Query<FacturaAgua>(Group1);
        using var _b = backend;
        using var _c = ctx;
        // Gives AguaService the page's own client, so the query below reads the same back end.
        _ = new AguaService(ctx.Services.GetRequiredService<HttpClient>());

        await page.InvokeAsync(() => page.FindAll(".dxbl-grid-table tbody tr")[0].QuerySelector(".rz-chkbox")!.Click());
        await page.InvokeAsync(() => page.Find("form").SubmitAsync());
        var rows = await TestSupport.Download(ctx, page);
        // The sheet has a header row on top of the bills: 5 bills found give 6 rows.
        Assert.Equal((await AguaService.GetFacturas(Group1, false)).Count(), rows.Count - 1);
    }

    [Fact]
    public async Task Water_bills_come_for_the_chosen_companies_and_dates()
    {
        using var backend = new Backend();
        var (client, _) = await backend.SignIn("admin", "Admin123!");
        _ = new AguaService(client);

        var bills = (await AguaService.GetFacturas(Group1, false)).ToList();
        // Only company 2 and only 2026, checked below for company and dates.
        var one = (await AguaService.GetFacturas(new Filter { customers = new List<int> { 2 }, Desde = new DateTime(2026, 1, 1), Hasta = new DateTime(2026, 12, 31) }, false)).ToList();

        Assert.Equal(new[] { "Daldanex Logística SL", "Daldanex Servicios SA" }, bills.Select(b => b.Sociedad).Distinct().Order());
        Assert.NotEmpty(one);
        Assert.All(one, b => Assert.Equal("Daldanex Logística SL", b.Sociedad));
        Assert.All(one, b => Assert.InRange(b.Fecha.Value, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31)));
        Assert.All(bills, b => Assert.Equal(b.Base + b.IVA, b.Total));
    }
}
