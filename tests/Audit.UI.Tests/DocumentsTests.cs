/*
 * Tests the Documents page and DocumentService against the in-process Backend: the listed tickets,
 * the duplicate marks in the download, the grid's ticket-date filter, the ticked rows after a new
 * query and the Revisado checkbox. A last test checks FetchCountData's thresholds through a
 * FakeHandler. Query renders the page for customers 1 and 2 over 2025 to 2026 and waits until the
 * footer total is no longer zero. When onlyIssues is false it first clicks the last filter
 * checkbox. Both2025And2026 sets the same values on the container's Filter, so the expected lists
 * come from DocumentService with the same parameters as the page.
 */
using System.Net;
using Audit.Model.DTOs;
using Audit.UI.Pages.Audit_Analytics;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Xunit;

namespace Audit.UI.Tests;

public class DocumentsTests
{
    /// <summary>
    /// The container's Filter is initialized, and customers and dates are then overwritten to match
    /// what Query renders.
    /// </summary>
    private static Filter Both2025And2026(BunitContext ctx)
    {
        var filter = ctx.Services.GetRequiredService<Filter>();
        filter.InitializeAsync();
        filter.customers = new List<int> { 1, 2 };
        filter.Desde = new DateTime(2025, 1, 1);
        filter.Hasta = new DateTime(2026, 12, 31);
        return filter;
    }

    private static async Task<(Backend, BunitContext, IRenderedComponent<Documents>)> Query(bool onlyIssues)
    {
        // For onlyIssues true, null is passed, leaving the filter checkboxes as the page sets
        // them.
        var query = await TestSupport.Query<Documents>(new Filter { customers = new List<int> { 1, 2 }, Desde = new DateTime(2025, 1, 1), Hasta = new DateTime(2026, 12, 31) },
            onlyIssues ? null : page => page.InvokeAsync(() => page.FindAll(".filters-container .rz-chkbox").Last().Click()));
        var (_, _, page) = query;
        page.WaitForAssertion(() => Assert.DoesNotContain("Total: 0", page.Find("tfoot").TextContent));
        return query;
    }

    [Fact]
    public async Task A_query_lists_the_tickets_with_incidences_of_the_chosen_companies_with_their_count()
    {
        var (backend, ctx, page) = await Query(onlyIssues: true);
        using var _b = backend;
        using var _c = ctx;

        var expected = (await DocumentService.GetDocumentsAsync(Both2025And2026(ctx), true)).ToList();
        Assert.NotEmpty(expected);
        Assert.All(expected, d => Assert.NotNull(d.idIncidencias));
        // The footer must show the count of tickets with incidences, and the first ticket's
        // Liquidacion must appear in the grid body.
        Assert.Contains($"Total: {expected.Count}", page.Find("tfoot").TextContent);
        Assert.Contains(expected[0].Liquidacion, page.Find(".dxbl-grid-table tbody").TextContent);
        // The first date input's id must equal the for attribute of the label whose text is DESDE,
        // which ties that label to its picker.
        Assert.Equal(page.FindAll(".filters-container .rz-datepicker input")[0].Id, page.FindAll("label").First(l => l.TextContent == LanguageService.DESDE).GetAttribute("for"));
    }

    [Fact]
    public async Task The_download_marks_each_duplicate_and_its_original()
    {
        var (backend, ctx, page) = await Query(onlyIssues: false);
        using var _b = backend;
        using var _c = ctx;

        // No row is ticked here, so the download rows come from what the query found.
        var rows = (await page.Instance.GetDocumentsToDownload()).ToList();

        var duplicates = rows.Where(r => r.Flag == "Duplicado").ToList();
        Assert.NotEmpty(duplicates);
        // Each Duplicado row must point through idMatch to exactly one Original row in the same
        // set, with MatchIdTicketOriginal equal to that row's id. Whether its idIncidencias holds
        // 21 selects the same-user or the other-user Origen text.
        foreach (var duplicate in duplicates)
        {
            var original = rows.Single(r => r.id == duplicate.idMatch);
            Assert.Equal("Original", original.Flag);
            Assert.Equal(original.id, duplicate.MatchIdTicketOriginal);
            Assert.Equal(duplicate.idIncidencias.Contains(21) ? "Duplicado mismo usuario" : "Duplicado otro usuario", duplicate.Origen);
        }
        // Each row's URL is built from the base path, its id and a sig query value.
        Assert.All(rows, r => Assert.StartsWith("http://localhost:5080/pdf/file/ticket/" + r.id + "?sig=", r.URL));

        // A reference with a space and an ampersand must arrive escaped as %20 and %26. Otherwise
        // "FRA 12&13" would split into two query values.
        duplicates[0].referencia = "FRA 12&13";
        Assert.NotEmpty(await DocumentService.GetDuplicadoGridAsync(duplicates[0]));
        Assert.Contains(backend.Requests, r => r.Contains("&referencia=FRA%2012%2613&"));

        // With the Backend disposed, the download's requests fail. The button must still end up
        // enabled, so a failed download does not leave it disabled.
        backend.Dispose();
        await page.InvokeAsync(() => page.FindAll("button").First(b => b.TextContent.Contains(LanguageService.DESCARGAR)).ClickAsync(new()));
        Assert.Contains(page.FindAll("button:not([disabled])"), b => b.TextContent.Contains(LanguageService.DESCARGAR));
    }

    [Fact]
    public async Task The_ticket_date_filter_keeps_the_dates_entered_and_leaves_the_rows_between_them()
    {
        var (backend, ctx, page) = await Query(onlyIssues: false);
        using var _b = backend;
        using var _c = ctx;
        var all = await DocumentService.GetDocumentsAsync(Both2025And2026(ctx), false);
        // November 2026 must hold some documents but not all of them, so the filtered total
        // visibly differs from the full one. Both bounds are inclusive.
        var november = all.Count(d => d.FechaTicket >= new DateTime(2026, 11, 1) && d.FechaTicket <= new DateTime(2026, 11, 30));
        Assert.InRange(november, 1, all.Count() - 1);

        // Opens the FECHA_TICKET column's filter menu. Date inputs 0 and 1 are its lower and upper
        // bounds.
        await page.InvokeAsync(() => page.FindAll(".dxbl-grid-table th")
            .Single(th => th.TextContent.Contains(LanguageService.FECHA_TICKET)).QuerySelector("button")!.Click());
        await page.InvokeAsync(() => page.FindAll(".dxbl-grid-filter-menu input[type=date]")[0].Change("2026-11-01"));
        await page.InvokeAsync(() => page.FindAll(".dxbl-grid-filter-menu input[type=date]")[1].Change("2026-11-30"));

        // The inputs must still carry the entered dates as their value before .btn-azul applies
        // them, and the total then drops to the November count.
        var bounds = page.FindAll(".dxbl-grid-filter-menu input[type=date]").Select(input => input.GetAttribute("value"));
        Assert.Equal(new[] { "2026-11-01", "2026-11-30" }, bounds);
        await page.InvokeAsync(() => page.Find(".dxbl-grid-filter-menu .btn-azul").Click());
        Assert.Contains($"Total: {november}", page.Find("tfoot").TextContent);
    }

    [Fact]
    public async Task A_new_query_forgets_the_ticked_rows_so_the_download_holds_the_rows_it_found()
    {
        var (backend, ctx, page) = await Query(onlyIssues: false);
        using var _b = backend;
        using var _c = ctx;

        // Ticks the first two rows, so the download holds just those two. The submit then reruns
        // the query, and the download must equal the found set, compared by sorted id so row order
        // is ignored.
        foreach (var i in new[] { 0, 1 })
            await page.InvokeAsync(() => page.FindAll(".dxbl-grid-table tbody tr")[i].QuerySelector(".rz-chkbox")!.Click());
        Assert.Equal(2, (await page.Instance.GetDocumentsToDownload()).Count());
        await page.InvokeAsync(() => page.Find("form").SubmitAsync());

        var found = await DocumentService.GetDocumentsAsync(Both2025And2026(ctx), false);
        Assert.Equal(found.Select(d => d.id).Order(), (await page.Instance.GetDocumentsToDownload()).Select(d => d.id).Order());
    }

    [Fact]
    public async Task Ticking_Revisado_is_kept_after_a_new_query_and_a_refused_save_unticks_it()
    {
        var (backend, ctx, page) = await Query(onlyIssues: false);
        using var _b = backend;
        using var _c = ctx;

        // The second checkbox of a row is Revisado. Waiting for the PUT to /ExpenseCheck before
        // the new query means the ticked state read afterwards reflects the saved value.
        await page.InvokeAsync(() => page.FindAll(".dxbl-grid-table tbody tr")[0].QuerySelectorAll(".rz-chkbox")[1].Click());
        await TestSupport.Until(() => backend.Requests.Any(r => r.StartsWith("PUT /ExpenseCheck")));
        await page.InvokeAsync(() => page.Find("form").SubmitAsync());
        page.WaitForAssertion(() => Assert.Equal("true", page.FindAll(".dxbl-grid-table tbody tr")[0].QuerySelectorAll(".rz-chkbox")[1].GetAttribute("aria-checked")));

        // No document has id 999999, so the save is refused and RevisadoChanged must leave
        // Revisado false on the object.
        var unknown = new DocumentDTO { id = 999999 };
        await page.InvokeAsync(() => page.Instance.RevisadoChanged(true, unknown));
        Assert.False(unknown.Revisado);
    }

    [Fact]
    public async Task FetchCountData_refuses_above_the_maximum_and_warns_above_the_warning_count()
    {
        var count = 0;
        // Every request is answered with [count], so each Fetch sets the document count the
        // service sees.
        var handler = new FakeHandler((_, _) => FakeHandler.Json($"[{count}]"));
        _ = new DocumentService(handler.Client());
        TestSupport.UseLanguage("es-ES");
        using var ctx = new BunitContext();
        ctx.Services.AddRadzenComponents();
        var dialogs = ctx.Services.GetRequiredService<DialogService>();
        var opened = new List<string>();
        var wait = "";
        // Records each dialog's title and renders its content to capture the waiting message shown
        // in it.
        dialogs.OnOpen += (title, _, _, options) => { opened.Add(title); wait = ctx.Render(options.ChildContent(dialogs)).Markup; };
        var filter = new Filter { customers = new List<int> { 1 } };

        // Uses a maximum of 250000, a warning at 2000 and 0.02 per document. It waits until the
        // call finishes or opens a dialog, and closes any open dialog so the awaited task can
        // complete.
        async Task<bool> Fetch(int documents)
        {
            count = documents;
            opened.Clear();
            var fetch = DocumentService.FetchCountData(dialogs, 250000, 2000, 0.02, filter, true, false, true);
            await TestSupport.Until(() => fetch.IsCompleted || opened.Count > 0);
            if (!fetch.IsCompleted) dialogs.Close();
            return await fetch;
        }

        // 100 stays under the warning, so no dialog opens and the call returns true.
        Assert.True(await Fetch(100));
        Assert.Empty(opened);
        // 3000 passes the warning: "Advertencia" opens, and 3000 × 0.02 = 60 shows as "1:00".
        // After the close the call still returns true.
        Assert.True(await Fetch(3000));
        Assert.Equal(new[] { "Advertencia" }, opened);
        Assert.EndsWith(" 1:00 mints", wait);
        // 250001 passes the maximum, so only "Error" opens and the call returns false.
        Assert.False(await Fetch(250001));
        Assert.Equal(new[] { "Error" }, opened);
    }
}
