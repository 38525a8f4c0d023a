// Stand-in back end: dashboards and pivot rows, grouped and summed from the tickets the filter selects.
using Audit.Model.DTOs.Dashboards;

namespace AuditApi;

public static class DashboardApi
{
    private static User Me(HttpContext c) => (User)c.Items["user"];

    private static decimal? Percent(decimal part, decimal whole) => whole == 0 ? 0 : Math.Round(part * 100 / whole, 2);

    public static void Map(WebApplication app, Store store)
    {
        // Every dashboard and reporting call posts the filter; "onlyIssues" narrows to tickets with incidences.
        void Post(string path, Func<List<Ticket>, object> answer, bool? onlyIssues = null) =>
            app.MapPost(path, async (HttpContext c) =>
            {
                var filter = await QueryFilter.Read(c.Request);
                return Results.Ok(answer(filter.Tickets(store, Me(c), onlyIssues)));
            });

        string Incidence(int id) => store.Incidences.First(i => i.Id == id).Tipo;
        Supplier Supplier(Ticket t) => store.Supplier(t.IdProveedor);
        Invoice Invoice(Ticket t) => store.Invoice(t.IdFactura);
        IEnumerable<(Ticket Ticket, string Incidence)> Incidences(IEnumerable<Ticket> tickets) =>
            tickets.SelectMany(t => t.Incidencias.Select(i => (t, Incidence(i))));

        // Audit dashboard
        Post("/dashboard/GetIncidenciasPorGasto", ts => ts
            .GroupBy(t => (t.Gasto, Incidence: t.Incidencias.Count > 0 ? Incidence(t.Incidencias[0]) : null))
            .Select(g => new ChartDTO { Argument = g.Key.Gasto, Aux = g.Key.Incidence, Value = g.Sum(t => t.Incidencias.Count), Amount = g.Sum(t => t.Importe) }));

        Post("/dashboard/GetDocsPorIncidencia", ts => Incidences(ts).GroupBy(x => x.Incidence)
            .Select(g => new ChartDTO { Argument = g.Key, Value = g.Count(), Amount = g.Sum(x => x.Ticket.Importe) }));

        Post("/dashboard/GetIncidenciasPorEmpleado", ts => ts.GroupBy(t => t.Empleado)
            .Select(g => new ChartDTO { Argument = g.Key, Value = g.Sum(t => t.Incidencias.Count), Amount = g.Sum(t => t.Importe) }));

        Post("/dashboard/GetGastosConIncidenciasPorEmpleado", ts => ts.GroupBy(t => t.Empleado)
            .Select(g => new ChartDTO { Argument = g.Key, Value = g.Count(), Amount = g.Sum(t => t.Importe) }));

        Post("/dashboard/GetImpactoPorIncidencia", ts => Incidences(ts)
            .Select(x => new ChartDTO { Argument = x.Incidence, Aux = x.Ticket.Empleado, Value = 1, Amount = x.Ticket.Impacto, OriginalAmount = x.Ticket.Importe }));

        Post("/dashboard/GetEmpleadosPorIncidencia", ts => Incidences(ts).GroupBy(x => x.Incidence)
            .Select(g => new ChartDTO { Argument = g.Key, Value = g.Select(x => x.Ticket.Empleado).Distinct().Count(), Amount = g.Sum(x => x.Ticket.Importe) }));

        DashboardGeograficoDTO Place(IEnumerable<Ticket> g, Supplier s, bool region) => new()
        {
            IdPais = s.IdPais, Pais = s.Pais, ISO = s.Iso, Provincia = region ? s.Provincia : null, Gastos = g.Count(), Importe = g.Sum(t => t.Importe),
            Divisa = "EUR", BaseImponible = g.Sum(t => t.BaseImponible), IvaRecuperable = g.Sum(t => t.IvaRecuperable), IvaRecuperado = g.Sum(t => t.IvaRecuperado)
        };
        object ByCountry(List<Ticket> ts) => ts.GroupBy(t => Supplier(t).IdPais).Select(g => Place(g, Supplier(g.First()), false)).ToList();
        object ByRegion(List<Ticket> ts) => ts.GroupBy(t => (Supplier(t).IdPais, Supplier(t).Provincia)).Select(g => Place(g, Supplier(g.First()), true)).ToList();

        Post("/dashboard/GetDataPorPais", ByCountry);
        Post("/dashboard/GetDataPorRegion", ByRegion);

        Post("/dashboard/GetDocsPorGastoYEmpleado", ts => ts.GroupBy(t => (t.Gasto, t.Empleado))
            .Select(g => new ChartDTO { Argument = g.Key.Gasto, Aux = g.Key.Empleado, Value = g.Count(), Amount = g.Sum(t => t.Importe) }));

        Post("/dashboard/GetDocsPorSociedadYGasto", ts => ts.GroupBy(t => (t.IdCliente, t.Gasto))
            .Select(g => new ChartDTO { Argument = store.Company(g.Key.IdCliente).Nombre, Aux = g.Key.Gasto, Value = g.Count(), Amount = g.Sum(t => t.Importe) }));

        Post("/dashboard/GetDocsPorTipologiaProveedor", ts => ts.GroupBy(t => Supplier(t).Tipo)
            .Select(g => new ChartDTO { Argument = g.Key, Value = g.Count(), Amount = g.Sum(t => t.Importe) }));

        Post("/dashboard/GetDocsPorProveedor", ts => ts.GroupBy(t => t.IdProveedor)
            .Select(g => new ChartDTO { Argument = store.Supplier(g.Key).Nombre, Aux = store.Supplier(g.Key).Sector, Value = g.Count(), Amount = g.Sum(t => t.Importe) }));

        Post("/dashboard/GetTableSociedadDTO", ts => ts.GroupBy(t => t.IdCliente).Select(g => new TableSociedadDTO
        {
            Sociedad = store.Company(g.Key).Nombre, CantidadGastos = g.Count(), CantidadGastosConIncidencia = g.Count(t => t.Incidencias.Count > 0), Importe = g.Sum(t => t.Importe)
        }));

        // Travel-expense VAT dashboard
        decimal Months(Ticket t) => t.FechaRecuperado == null ? decimal.MaxValue
            : (t.FechaRecuperado.Value.Year - t.Fecha.Year) * 12 + t.FechaRecuperado.Value.Month - t.Fecha.Month;

        Post("/dashboard/GetTableEvolucionDTO", ts => ts.GroupBy(t => t.Fecha.Year).OrderBy(g => g.Key).Select(g => new TableEvolucionDTO
        {
            Año = g.Key, NumGastos = g.Count(), BaseImponible = g.Sum(t => t.BaseImponible), IvaTotal = g.Sum(t => t.Iva),
            IvaRecuperable = g.Sum(t => t.IvaRecuperable), IvaRecuperado = g.Sum(t => t.IvaRecuperado),
            PorcentajeRecuperado = Percent(g.Sum(t => t.IvaRecuperado), g.Sum(t => t.IvaRecuperable)),
            TresMeses = g.Where(t => Months(t) <= 3).Sum(t => t.IvaRecuperado),
            SeisMeses = g.Where(t => Months(t) is > 3 and <= 6).Sum(t => t.IvaRecuperado),
            NueveMeses = g.Where(t => Months(t) is > 6 and <= 9).Sum(t => t.IvaRecuperado),
            Otros = g.Where(t => Months(t) > 9).Sum(t => t.IvaRecuperado)
        }));

        Post("/dashboard/GetDataRemesaDTO", ts => ts.Where(t => Invoice(t)?.FechaRemesa != null)
            .GroupBy(t => (Invoice(t).FechaRemesa.Value.Year, Invoice(t).FechaRemesa.Value.Month)).OrderBy(g => g.Key)
            .Select(g => new DataRemesaDTO { AñoRemesa = g.Key.Year, MesRemesa = g.Key.Month, IvaRemesado = g.Sum(t => t.IvaRecuperable) }));

        TableIvaSociedadesDTO Vat(IEnumerable<Ticket> g, string company, string supplierType) => new()
        {
            Sociedad = company, TipoProveedor = supplierType, IvaRecuperable = g.Sum(t => t.IvaRecuperable), IvaRecuperado = g.Sum(t => t.IvaRecuperado),
            PorcentajeRecuperado = Percent(g.Sum(t => t.IvaRecuperado), g.Sum(t => t.IvaRecuperable)),
            IvaRemesado = g.Where(t => Invoice(t)?.FechaRemesa != null).Sum(t => t.IvaRecuperable),
            NumGastosDocumentacion = g.Count(t => !t.Documentado), IvaRecuperableDocumentacion = g.Where(t => !t.Documentado).Sum(t => t.IvaRecuperable)
        };

        Post("/dashboard/GetTableIvaSociedadesDTO", ts => ts.GroupBy(t => t.IdCliente).Select(g => Vat(g, store.Company(g.Key).Nombre, null)));
        Post("/dashboard/GetTableIvaSociedadesDetailDTO", ts => ts.GroupBy(t => (t.IdCliente, Supplier(t).Tipo))
            .Select(g => Vat(g, store.Company(g.Key.IdCliente).Nombre, g.Key.Tipo)));
        Post("/dashboard/GetTableIvaPaisDTO", ByCountry);
        Post("/dashboard/GetTableIvaRegionDTO", ByRegion);

        Post("/dashboard/GetDataSectorDTO", ts => ts.GroupBy(t => Supplier(t).Sector)
            .Select(g => new ChartDTO { Argument = g.Key, Value = g.Count(), Amount = g.Sum(t => t.Importe) }));

        Post("/dashboard/GetTableOpcionesMejoraDTO", ts => ts.Where(t => t.IvaRecuperable > t.IvaRecuperado).GroupBy(t => t.IdProveedor)
            .Select(g => new OpcionMejoraDTO
            {
                NombreProveedor = store.Supplier(g.Key).Nombre, CifProveedor = store.Supplier(g.Key).Cif, NumGastos = g.Count(),
                BaseImponible = g.Sum(t => t.BaseImponible), IvaTotal = g.Sum(t => t.Iva), IvaPendiente = g.Sum(t => t.IvaRecuperable - t.IvaRecuperado)
            }));

        // Pivot rows: one per ticket (per ticket and incidence for the incidences pivot), or grouped as each DTO names.
        int Quarter(Ticket t) => (t.Fecha.Month + 2) / 3;

        Post("/reporting", ts => ts.Select(t => new ReportingDTO
        {
            Año = t.Fecha.Year, Trimestre = Quarter(t), Categoria = t.Categoria, Gasto = t.Gasto, Proveedor = Supplier(t).Nombre,
            TipoProveedor = Supplier(t).Tipo, Importe = t.Importe, Gastos = 1
        }), onlyIssues: false);

        Post("/reporting/GetGastos", ts => ts.Select(t => new ReportingGastosDTO
        {
            Año = t.Fecha.Year, Trimestre = Quarter(t), Categoria = t.Categoria, Gasto = t.Gasto, Proveedor = Supplier(t).Nombre, Importe = t.Importe, Gastos = 1
        }), onlyIssues: false);

        Post("/reporting/GetGeografico", ts => ts.Select(t => new ReportingGeograficoDTO
        {
            Pais = Supplier(t).Pais, Provincia = Supplier(t).Provincia, Localidad = Supplier(t).Localidad, TipoProveedor = Supplier(t).Tipo,
            Proveedor = Supplier(t).Nombre, Año = t.Fecha.Year, Trimestre = Quarter(t), Importe = t.Importe, Gastos = 1
        }), onlyIssues: false);

        Post("/reporting/GetEmpleado", ts => ts.GroupBy(t => (t.Empleado, store.SettlementOf(t).Codigo, t.Fecha.Year, Quarter: Quarter(t)))
            .Select(g => new ReportingEmpleadoDTO
            {
                Empleado = g.Key.Empleado, Liquidacion = g.Key.Codigo, Año = g.Key.Year, Trimestre = g.Key.Quarter, CantidadTickets = g.Count(), SumaImportes = g.Sum(t => t.Importe)
            }), onlyIssues: false);

        Post("/reporting/GetFecha", ts => ts.GroupBy(t => (t.Fecha.Year, t.Fecha.Month, t.Empleado))
            .Select(g => new ReportingFechaDTO
            {
                Año = g.Key.Year, Mes = g.Key.Month, Empleado = g.Key.Empleado, CantidadTickets = g.Count(), SumaImportes = g.Sum(t => t.Importe)
            }), onlyIssues: false);
    }
}
