// Stand-in back end: tickets, their documents, settlements, VAT invoices and water bills.
using System.IO.Compression;
using System.Text.Json;
using Audit.Model.DTOs;

namespace AuditApi;

public static class DocumentsApi
{
    private static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null };

    /// <summary>The answer as gzip-compressed JSON with no Content-Encoding header: the client decompresses it.</summary>
    private static IResult Gzip(object value)
    {
        var output = new MemoryStream();
        using (var zip = new GZipStream(output, CompressionLevel.Fastest, true))
            JsonSerializer.Serialize(zip, value, Json);
        return Results.Bytes(output.ToArray(), "application/octet-stream");
    }

    private static User Me(HttpContext c) => (User)c.Items["user"];

    public static void Map(WebApplication app, Store store, Tokens tokens, string apiUrl)
    {
        bool Visible(User user, int companyId) => store.Company(companyId).IdGrupo == user.IdGrupo;
        Ticket VisibleTicket(HttpContext c, int id) => store.Tickets.FirstOrDefault(t => t.Id == id && Visible(Me(c), t.IdCliente));
        string Link(string kind, int id) => $"{apiUrl.TrimEnd('/')}/pdf/file/{kind}/{id}?sig={tokens.Sign($"{kind}/{id}")}";

        app.MapPost("/documents", async (HttpContext c) =>
        {
            var filter = await QueryFilter.Read(c.Request);
            return Gzip(filter.Tickets(store, Me(c)).Select(t => Mapping.Document(store, t)).ToList());
        });

        app.MapPost("/Documents/GetConteoDocuments", async (HttpContext c) =>
        {
            var filter = await QueryFilter.Read(c.Request);
            return new[] { filter.IvaService ? filter.Invoices(store, Me(c)).Count : filter.Tickets(store, Me(c)).Count };
        });

        app.MapGet("/years", (HttpContext c) => store.Tickets.Where(t => Visible(Me(c), t.IdCliente))
            .Select(t => t.Fecha.Year).Distinct().OrderBy(y => y));

        app.MapGet("/incidences", () => store.Incidences.Select(i => new TipoDTO { id = i.Id, tipo = i.Tipo }));

        // The tickets related to one as duplicate and original: its original and the original's other duplicates.
        app.MapGet("/Duplicados", (HttpContext c, int idTicket) =>
        {
            var ticket = VisibleTicket(c, idTicket);
            if (ticket == null) return Results.NotFound();
            var original = ticket.IdMatch ?? ticket.Id;
            return Results.Ok(store.Tickets.Where(t => t.Id != ticket.Id && (t.Id == original || t.IdMatch == original))
                .Select(t => new DuplicadoDTO { id = t.Id, idTicket = t.Id, liquidacion = store.SettlementOf(t).Codigo, empleado = t.Empleado, fecha = store.SettlementOf(t).Fecha }));
        });

        app.MapGet("/Validos", (HttpContext c, int idProveedor, byte idTipoDoc, int? idGrupo) =>
            store.Tickets.Where(t => t.IdProveedor == idProveedor && t.IdTipo == idTipoDoc && t.Incidencias.Count == 0 && Visible(Me(c), t.IdCliente)
                                     && (idGrupo == null || store.Company(t.IdCliente).IdGrupo == idGrupo))
                .Select(t => t.Id));

        byte[] DocumentPdf(int id)
        {
            var ticket = store.Tickets.FirstOrDefault(t => t.Id == id);
            if (ticket != null)
                return Pdf.Text($"Ticket {ticket.Id}", $"Proveedor: {store.Supplier(ticket.IdProveedor).Nombre}",
                    $"Fecha: {ticket.Fecha:dd/MM/yyyy}", $"Importe: {ticket.Importe:0.00} {ticket.Divisa}", $"Empleado: {ticket.Empleado}");
            var bill = store.WaterBills.FirstOrDefault(w => w.Id == id);
            return bill == null ? null : Pdf.Text($"Factura de agua {bill.Referencia}", $"Proveedor: {bill.Proveedor}",
                $"Fecha: {bill.Fecha:dd/MM/yyyy}", $"Suministro: {bill.Suministro}", $"Total: {bill.Total:0.00} EUR");
        }

        byte[] InvoicePdf(int id)
        {
            var invoice = store.Invoice(id);
            if (invoice == null) return null;
            var lines = new List<string> { $"Factura {invoice.Referencia}", $"Proveedor: {store.Supplier(invoice.IdProveedor).Nombre}", $"Fecha: {invoice.Fecha:dd/MM/yyyy}" };
            lines.AddRange(store.Tickets.Where(t => t.IdFactura == id).Select(t => $"Ticket {t.Id}: {t.Importe:0.00} {t.Divisa} (IVA {t.Iva:0.00})"));
            return Pdf.Text(lines.ToArray());
        }

        bool VisibleDocument(HttpContext c, int id) =>
            VisibleTicket(c, id) != null || store.WaterBills.Any(w => w.Id == id && Visible(Me(c), w.IdCliente));

        app.MapGet("/pdf", (HttpContext c, int id) =>
            VisibleDocument(c, id) ? Results.File(DocumentPdf(id), "application/pdf") : Results.NotFound());

        // A link that carries its own right to be read: the viewer fetches it with no bearer header.
        app.MapGet("/pdf/file/{kind}/{id:int}", (string kind, int id, string sig) =>
        {
            if (sig != tokens.Sign($"{kind}/{id}")) return Results.Unauthorized();
            var bytes = kind == "factura" ? InvoicePdf(id) : DocumentPdf(id);
            return bytes == null ? Results.NotFound() : Results.File(bytes, "application/pdf");
        });

        app.MapPost("/pdf/GetPdfInvoices", (HttpContext c, PdfRequest body) =>
            (body.ListIDs ?? new()).Where(id => body.EsFacura ? store.Invoice(id) != null : VisibleDocument(c, id))
                .Select(id => new ItemLista { Id = id, Nombre = Link(body.EsFacura ? "factura" : "ticket", id) }));

        app.MapGet("/pdf/GetMatchWitoutIncidences", (HttpContext c, int idTicket) =>
        {
            var ticket = VisibleTicket(c, idTicket);
            return ticket == null ? Results.NotFound() : Results.Text((ticket.IdMatch ?? ticket.Id).ToString());
        });

        app.MapGet("/pdf/factura", (HttpContext c, int id, bool factura) =>
        {
            if (factura && store.Invoice(id) != null) return Results.Text(Link("factura", id));
            return VisibleDocument(c, id) ? Results.Text(Link("ticket", id)) : Results.NotFound();
        });

        app.MapPost("/documents/GetAnalisisIncidencias", async (HttpContext c) =>
        {
            var filter = await QueryFilter.Read(c.Request);
            return filter.Tickets(store, Me(c), onlyIssues: true)
                .SelectMany(t => t.Incidencias.Select(i => new AnalisisIncidenciasDTO
                {
                    Incidencia = store.Incidences.First(x => x.Id == i).Tipo, Empleado = t.Empleado,
                    Año = t.Fecha.Year, Trimestre = (t.Fecha.Month + 2) / 3, Incidencias = 1
                }));
        });

        app.MapPost("/Documents/GetDocumentsDuplicados", (HttpContext c, List<int> ids) =>
            store.Tickets.Where(t => ids.Contains(t.Id) && t.IdMatch != null && Visible(Me(c), t.IdCliente)).Select(t => Mapping.Document(store, t)));

        app.MapPut("/ExpenseCheck", (HttpContext c, int idTicket, bool revisado) =>
        {
            var ticket = VisibleTicket(c, idTicket);
            if (ticket == null) return Results.NotFound();
            ticket.Revisado = revisado;
            return Results.Ok();
        });

        // Settlements, with their figures computed from their lines and tickets.
        LiquidacionDTO Settlement(Settlement s)
        {
            var lineIds = store.Lines.Where(l => l.Codigo == s.Codigo).Select(l => l.Id).ToHashSet();
            var tickets = store.Tickets.Where(t => lineIds.Contains(t.IdLinea)).ToList();
            var totalTickets = tickets.Sum(t => t.Importe);
            var settled = tickets.Sum(t => t.Liquidado) + s.Dietas;
            return new LiquidacionDTO
            {
                idCliente = s.IdCliente, codigo = s.Codigo, empleado_nombre = s.Empleado, fecha = s.Fecha, docs = tickets.Count,
                i_tickets = totalTickets, i_dietas = s.Dietas, i_liquidado = settled, diferencia = settled - (totalTickets + s.Dietas),
                i_impacto = tickets.Sum(t => t.Impacto), tieneIncidencias = tickets.Any(t => t.Incidencias.Count > 0),
                hayComentarios = !string.IsNullOrWhiteSpace(s.Comentarios), comentarios = s.Comentarios
            };
        }

        app.MapPost("/Reports", async (HttpContext c) =>
        {
            var filter = await QueryFilter.Read(c.Request);
            var companies = filter.Companies(store, Me(c));
            var rows = store.Settlements.Where(s => companies.Contains(s.IdCliente) && s.Fecha >= filter.Desde && s.Fecha <= filter.Hasta && filter.EmployeeMatches(s.Empleado))
                .Select(s => (Settlement: s, Dto: Settlement(s)))
                .Where(x => (!filter.OnlyIssues || x.Dto.tieneIncidencias == true)
                            && (filter.IncidenceId <= 0 || store.Tickets.Any(t => store.Line(t.IdLinea).Codigo == x.Settlement.Codigo && t.Incidencias.Contains(filter.IncidenceId))))
                .OrderBy(x => x.Settlement.Fecha).Select(x => x.Dto).ToList();
            return Gzip(rows);
        });

        app.MapGet("/reportdetails", (HttpContext c, int companyCode, string reportID, bool onlyIssues) =>
        {
            if (!Visible(Me(c), companyCode)) return Results.NotFound();
            var settlement = store.Settlements.FirstOrDefault(s => s.Codigo == reportID && s.IdCliente == companyCode);
            if (settlement == null) return Results.NotFound();
            return Results.Ok(store.Lines.Where(l => l.Codigo == reportID).Select(l =>
            {
                var tickets = store.Tickets.Where(t => t.IdLinea == l.Id).ToList();
                return new DetalleDTO
                {
                    idDetalle = l.Id, concepto = l.Concepto, importe = l.Importe, divisa = l.Divisa, importeCV = l.ImporteCV, divisaCV = l.DivisaCV,
                    impacto = tickets.Sum(t => t.Impacto), pendiente = l.Importe - l.ImporteCV, tieneIncidencias = tickets.Any(t => t.Incidencias.Count > 0)
                };
            }).Where(d => !onlyIssues || d.tieneIncidencias));
        });

        // VAT invoices, domestic or international by the supplier's country, and the tickets behind each.
        RecupIvaDTO Invoice(Invoice i)
        {
            var supplier = store.Supplier(i.IdProveedor);
            var tickets = store.Tickets.Where(t => t.IdFactura == i.Id).ToList();
            return new RecupIvaDTO
            {
                IdFactura = i.Id, id = i.Id, idProveedor = i.IdProveedor, idTipo = tickets.First().IdTipo, idGrupo = store.Company(tickets.First().IdCliente).IdGrupo,
                Proveedor = supplier.Nombre, TipoProveedor = supplier.Tipo, PaisProveedor = supplier.Pais, Referencia = i.Referencia, FacturaFecha = i.Fecha,
                CuotaIVA = tickets.Sum(t => t.Iva), Importe = tickets.Sum(t => t.Importe), Divisa = tickets.First().Divisa, IdRemesa = i.IdRemesa, FechaRemesa = i.FechaRemesa
            };
        }

        app.MapPost("/RecuperacionIva", async (HttpContext c) =>
        {
            var filter = await QueryFilter.Read(c.Request);
            return Gzip(filter.Invoices(store, Me(c)).Select(Invoice).ToList());
        });

        app.MapPost("/RecuperacionIva/GetDocumentsByFactura", (HttpContext c, [Microsoft.AspNetCore.Mvc.FromBody] int id) =>
            // Each ticket row carries its own document id in IdTicket and leaves IdFactura 0; the pages open IdTicket.
            store.Tickets.Where(t => t.IdFactura == id && Visible(Me(c), t.IdCliente)).Select(t =>
            {
                var supplier = store.Supplier(t.IdProveedor);
                return new RecupIvaDTO
                {
                    IdTicket = t.Id, id = t.Id, idProveedor = t.IdProveedor, idTipo = t.IdTipo, idGrupo = store.Company(t.IdCliente).IdGrupo,
                    Proveedor = supplier.Nombre, TipoProveedor = supplier.Tipo, PaisProveedor = supplier.Pais, Referencia = t.Referencia,
                    FacturaFecha = t.Fecha, Liquidacion = store.SettlementOf(t).Codigo, Empleado = t.Empleado, CuotaIVA = t.Iva, Importe = t.Importe, Divisa = t.Divisa
                };
            }));

        app.MapPost("/agua", async (HttpContext c) =>
        {
            var filter = await QueryFilter.Read(c.Request);
            var companies = filter.Companies(store, Me(c));
            return store.WaterBills.Where(w => companies.Contains(w.IdCliente) && w.Fecha >= filter.Desde && w.Fecha <= filter.Hasta)
                .OrderBy(w => w.Fecha).Select(w => new FacturaAguaDTO
                {
                    Id = w.Id, Sociedad = store.Company(w.IdCliente).Nombre, Contrato = w.Contrato, Suministro = w.Suministro, Referencia = w.Referencia,
                    Fecha = w.Fecha, CIF = w.Cif, Proveedor = w.Proveedor, Base = w.Base, IVA = w.Iva, Total = w.Total, FechaFra60 = w.FechaFra60,
                    codTienda = w.CodTienda, MetrosCubicos = w.MetrosCubicos, FechaInicioPeriodo = w.Inicio, FechaFinPeriodo = w.Fin
                });
        });
    }

    private record PdfRequest(List<int> ListIDs, bool EsFacura);
}
