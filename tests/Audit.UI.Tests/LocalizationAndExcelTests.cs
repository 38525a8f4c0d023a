/*
 * Checks the language lookup, the Excel builders that turn rows into sheets, and the request
 * bodies that DocumentService and HelperService send. The Excel tests build a workbook from a few
 * rows and read it back with TestSupport.ReadSheet, comparing header and cell text. The service
 * tests route requests to a FakeHandler whose Requests list keeps each request with its body.
 * UseLanguage is called before each check because headers and translated terms depend on it.
 */
using System.IO.Compression;
using System.Net;
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;
using static Audit.Model.ExcelExportHelper;

namespace Audit.UI.Tests;

public class LocalizationAndExcelTests
{
    [Fact]
    public void GetLocalizedString_translates_each_term_and_keeps_unknown_ones()
    {
        TestSupport.UseLanguage("es-ES");
        // The input is split on commas and each term is trimmed and translated when known, fixing
        // its case ("hoteles" becomes "Hoteles"). Unknown terms such as "Sin clave" are kept, and
        // the result is rejoined with ", ".
        Assert.Equal("Hoteles, Duplicado otro usuario, Sin clave", LanguageService.GetLocalizedString("hoteles, Duplicado otro usuario,Sin clave"));
        Assert.Equal("Catalu\u00f1a", LanguageService.GetLocalizedString("Catalu\u00f1a"));
        Assert.Equal("Sociedad", LanguageService.SOCIEDAD);

        TestSupport.UseLanguage("en-US");
        // The English text for "Duplicado otro usuario" itself contains a comma, so the joined
        // result cannot be split back term by term.
        Assert.Equal("Hotels, Duplicate, another user, Sin clave", LanguageService.GetLocalizedString("hoteles, Duplicado otro usuario,Sin clave"));
        Assert.Equal("Company", LanguageService.SOCIEDAD);
    }

    /// <summary>
    /// Fecha takes its header from the FECHA_TICKET key, and Oculto is excluded, leaving three
    /// columns.
    /// </summary>
    private class Row
    {
        [ExcelColumnName("FECHA_TICKET")] public DateTime Fecha { get; set; }
        public decimal Importe { get; set; }
        public bool Revisado { get; set; }
        [ExcludeFromExcel] public int Oculto { get; set; }
    }

    [Fact]
    public void CreateGeneric_writes_localized_headers_and_typed_cells()
    {
        TestSupport.UseLanguage("es-ES");
        var bytes = ExcelHelper.CreateGeneric<Row>.Create(new[] { new Row { Fecha = new DateTime(2024, 3, 5), Importe = 12.5m, Revisado = true, Oculto = 7 } });

        var rows = TestSupport.ReadSheet(bytes);
        Assert.Equal(new[] { "Fecha ticket", "Importe", "Revisado" }, rows[0]);
        // In es-ES the date reads day first, the amount reads back as 12.5 and true reads as "Sí".
        Assert.Equal(new[] { "05/03/2024", "12.5", "S\u00ed" }, rows[1]);
    }

    [Fact]
    public void PivotHelper_groups_by_category_and_supplier_with_yearly_counts_and_totals()
    {
        TestSupport.UseLanguage("es-ES");
        var data = new[]
        {
            new ReportingDTO { Año = 2023, Gasto = "Hoteles", Proveedor = "NH", Importe = 100m },
            new ReportingDTO { Año = 2024, Gasto = "Hoteles", Proveedor = "NH", Importe = 50m },
            new ReportingDTO { Año = 2024, Gasto = "Hoteles", Proveedor = "NH", Importe = 25m },
            new ReportingDTO { Año = 2024, Gasto = "Taxis", Proveedor = "Uber", Importe = 10m },
        };

        // One row is written per Gasto and Proveedor, with a count and sum per year and then
        // totals. NH's two 2024 rows give 2 and 75, so its totals are 3 and 175. Uber has no 2023
        // rows and gets zeros.
        var rows = TestSupport.ReadSheet(PivotHelper.Create(data));
        Assert.Equal(new[] { "Categoría", "Proveedor", "Cantidad gastos 2023", "Importe 2023", "Cantidad gastos 2024", "Importe 2024", "Total cantidad gastos", "Total importe" }, rows[0]);
        Assert.Equal(new[] { "Hoteles", "NH", "1", "100", "2", "75", "3", "175" }, rows[1]);
        Assert.Equal(new[] { "Taxis", "Uber", "0", "0", "1", "10", "1", "10" }, rows[2]);

        // Quarter columns follow year then quarter, whatever the input order. Skip(3) passes over
        // the leading name columns.
        var quarters = TestSupport.ReadSheet(PivotHelper.Create(new[] { (2025, 2), (2024, 4), (2025, 1), (2024, 3) }
            .Select(q => new ReportingGastosDTO { Año = q.Item1, Trimestre = q.Item2, Categoria = "Viajes", Gasto = "Hoteles", Proveedor = "NH", Importe = 1m })));
        Assert.Equal(new[] { "Importe Q3 2024", "Importe Q4 2024", "Importe Q1 2025", "Importe Q2 2025" }, quarters[0].Skip(3).Take(4));
    }

    [Fact]
    public void The_static_and_dynamic_pivots_write_amounts_as_numbers_in_Spanish_and_the_dynamic_one_under_its_headers()
    {
        TestSupport.UseLanguage("es-ES");
        var data = new[] { new ReportingDTO { Año = 2024, Gasto = "Hoteles", Proveedor = "NH", Importe = 12.5m, Gastos = 1 } };

        // The static pivot's row 2 is the category line and row 3 the supplier line, whose empty
        // first cell sets it under the category.
        var pivot = TestSupport.ReadSheet(PivotHelper.CreatePivotStatic(data));
        Assert.Equal(new[] { "Hoteles", "", "1", "12.5", "1", "12.5" }, pivot[2]);
        Assert.Equal(new[] { "", "NH", "1", "12.5", "1", "12.5" }, pivot[3]);

        // The dynamic sheet puts the Gastos count under "Cantidad gastos" and the Gasto name under
        // "Gastos".
        var dynamic = TestSupport.ReadSheet(PivotHelper.CreateDynamic(data));
        Assert.Equal(new[] { "Cantidad gastos", "Proveedor", "Gastos", "Año", "Importe" }, dynamic[0]);
        Assert.Equal(new[] { "1", "NH", "Hoteles", "2024", "12.5" }, dynamic[1]);
    }

    [Fact]
    public async Task GetDocumentsAsync_posts_the_filter_and_reads_the_gzip_answer()
    {
        TestSupport.UseLanguage("es-ES");
        // Builds a gzip body with no content-encoding header, so GetDocumentsAsync must decompress
        // it itself. leaveOpen keeps gz readable after disposing the GZipStream, which writes the
        // gzip trailer.
        var handler = new FakeHandler((_, _) =>
        {
            var gz = new MemoryStream();
            using (var zip = new GZipStream(gz, CompressionLevel.Fastest, true))
                zip.Write(System.Text.Encoding.UTF8.GetBytes("[{\"id\":5,\"Incidencias\":\"Duplicado otro usuario\",\"Importe\":12.5}]"));
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(gz.ToArray()) };
        });
        _ = new DocumentService(handler.Client());
        // The posted body uses the names FilterCustomers, onlyIssues, incidenceID and Employee for
        // these fields.
        var filter = new Filter { customers = new List<int> { 3, 4 }, Desde = new DateTime(2024, 1, 1), Hasta = new DateTime(2024, 2, 1), Employee = "ana", incidenceID = 2 };

        var docs = (await DocumentService.GetDocumentsAsync(filter, true)).ToList();

        var (request, body) = handler.Requests.Single();
        Assert.Equal("http://api.test/documents", request.RequestUri.ToString());
        var sent = JObject.Parse(body);
        Assert.Equal(new[] { 3, 4 }, sent["FilterCustomers"].ToObject<int[]>());
        Assert.True((bool)sent["onlyIssues"]);
        Assert.Equal(2, (int)sent["incidenceID"]);
        Assert.Equal("ana", (string)sent["Employee"]);
        Assert.Equal(5, docs.Single().id);
        Assert.Equal(12.5m, docs.Single().Importe);
        Assert.Equal("Duplicado otro usuario", docs.Single().Incidencias);
    }

    [Fact]
    public async Task SendRequest_posts_the_filter_body_and_fails_on_an_error_status()
    {
        // Paths ending in "ok" get [7] and any other path gets a 401.
        var handler = new FakeHandler((request, _) => request.RequestUri.AbsolutePath.EndsWith("ok")
            ? FakeHandler.Json("[7]")
            : FakeHandler.Json("no", HttpStatusCode.Unauthorized));
        var filter = new Filter { customers = new List<int> { 1 }, Desde = new DateTime(2024, 1, 1), Hasta = new DateTime(2024, 1, 31) };

        Assert.Equal(new[] { 7 }, await HelperService.SendRequest<int>(handler.Client(), "ok", filter, true, false, true));
        var sent = JObject.Parse(handler.Requests[0].Body);
        // The body must have these eight names in this order. The three flags passed after the
        // filter fill onlyIssues, ivaService and nacional.
        Assert.Equal(new[] { "customers", "desde", "hasta", "employee", "incidenceId", "onlyIssues", "ivaService", "nacional" }, sent.Properties().Select(p => p.Name));
        Assert.True((bool)sent["onlyIssues"]);
        Assert.True((bool)sent["nacional"]);
        // An error status must surface as an HttpRequestException rather than an empty result.
        await Assert.ThrowsAsync<HttpRequestException>(() => HelperService.SendRequest<int>(handler.Client(), "bad", filter));
    }
}
