/*
 * Code-behind for an audit analytics dashboard page that fills chart and table properties from
 * dashboard, document and client services. Every Load method passes the same injected filter to
 * its service calls, sorts or groups the rows it gets back, and picks "top" items such as the
 * highest amount or the most frequent incidence. OnInitializedAsync has to run first: it checks
 * permissions, sets the filter defaults, and loads only the incidence view. Each Load method sets
 * the shared isLoading flag while it runs, and several of them rewrite the Argument labels of the
 * DTOs they receive.
 */
using Audit.Model.DTOs;
using Audit.Model.DTOs.Dashboards;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static Audit.Model.DTOs.UserDTO;

namespace Audit.UI.Pages.Audit_Analytics;
public partial class Index
{

    #region Inyecciones

    [Inject]
    private DashboardService DashboardService { get; set; }
    [Inject]
    private ReportingService ReportingService { get; set; }
    [Inject]
    private LocalStorageService LocalStorageService { get; set; }
    [Inject]
    private ClientService ClientService { get; set; }
    [Inject]
    private DocumentService DocumentService { get; set; }
    [Inject]
    private Radzen.DialogService DialogService { get; set; }
    [Inject]
    private LanguageService LanguageService { get; set; }
    [Inject]
    private UserInfoService UserInfoService { get; set; }
    /// <summary>
    /// Shared query state that OnInitializedAsync resets and every Load method reads; changing its
    /// values changes what all the tabs request.
    /// </summary>
    [Inject]
    private Filter filter { get; set; }
    [Inject]
    private IJSRuntime js { get; set; }
    [Inject]
    private NavigationManager UriHelper { get; set; }
    [Inject]
    private HttpClient client { get; set; }

    #endregion

    #region variables

    [CascadingParameter]
    private Task<AuthenticationState>? authenticationState { get; set; }

    /// <summary>
    /// Derived on every read from the filter, so it follows AllowQuery without being stored.
    /// </summary>
    private bool QueryIsDisabled => !filter.AllowQuery;

    private IGrid Grid { get; set; }

    /// <summary>
    /// The CurrentRow fields start as empty DTOs rather than null.
    /// </summary>
    private ChartDTO CurrentRowIncidenciaImpacto = new ChartDTO();


    //Sociedad
    private TableSociedadDTO CurrentRowSociedad = new TableSociedadDTO();
    private TableSociedadDTO CurrentRowVolumen = new TableSociedadDTO();


    //Geografico
    private Model.DTOs.Dashboards.DashboardGeograficoDTO CurrentRowGeografico = new Audit.Model.DTOs.Dashboards.DashboardGeograficoDTO();


    //Sector
    private ChartDTO CurrentRowSector = new ChartDTO();


    #endregion

    #region Mapas Bubble

    /// <summary>
    /// Rebuilt by LoadGeografico with one bubble per country row.
    /// </summary>
    public IEnumerable<BubbleDataSource> DataSourceMap { get; set; } = new List<BubbleDataSource>();

    public string BubbleColor { get; set; } = "#97C792";
    public string ShapeColor { get; set; } = "#537F9E";
    public string TooltipFill { get; set; } = "#1C3B51";
    public string BorderColor { get; set; } = "white";

    private IEnumerable<SociedadDTO>? Clientes { get; set; }

    /// <summary>
    /// Order matters: the customer list must load before the filter can default to every customer
    /// id, and the filter must be set before LoadIncidencias reads it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Checks the AUDIT permission from the user's permission set; the result is kept in
        // Access, and the rest of the method still runs whatever that result is.
        bool access = await HelperService.ManageAuth(await authenticationState, (PERMISOS permisos) => permisos.AUDIT, UriHelper, UserInfoService);
        Access = access;
        Clientes = await ClientService.GetClientesAsync();
        Incidencias = await DocumentService.GetTiposIncidenciasAsync(LocalStorageService);
        // Renders once here so the loaded clients and incidence types show before the incidence
        // queries finish.
        StateHasChanged();
        // Defaults cover every customer, incidence id 0, no employee, and the current month so
        // far; on 17 March the range is 1 March to 17 March.
        filter.customers = Clientes.Select(c => c.Id).ToList();
        filter.incidenceID = 0;
        filter.Employee = string.Empty;
        filter.Desde = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        filter.Hasta = DateTime.Today;
        await LoadIncidencias();
        GenericLoad = false;
        StateHasChanged();
    }
    /// <summary>
    /// Stays true until the first incidence load completes at the end of initialisation.
    /// </summary>
    private bool GenericLoad = true;

    #endregion

    #region Incidencias
    /// <summary>
    /// Fills the incidence summary: totals, one chart list sorted by value descending, and one
    /// sorted ascending.
    /// </summary>
    private async Task LoadIncidencias()
    {
        isLoading = true;
        var incidenciaGastoData = await DashboardService.GetIncidenciasPorGasto(filter, true);

        IncidenciaPorGasto = incidenciaGastoData.OrderByDescending(x => x.Value);

        var docsPorIncidenciaData = await DashboardService.GetDocsPorIncidencia(filter, true);

        // Appends the count to each label, so an entry "Duplicado" with Value 3 becomes "Duplicado
        // (3)"; this changes the returned DTO objects themselves.
        DocsPorIncidencia = docsPorIncidenciaData
                                .OrderBy(x => x.Value)
                                .Select(x => { x.Argument = $"{x.Argument} ({x.Value})"; return x; })
                                .ToList();

        var empleadosData = await DashboardService.GetIncidenciasPorEmpleado(filter, true);

        // Counts only rows that have an employee label, so rows with a null or empty Argument are
        // not counted as employees.
        totalEmpleados = empleadosData.Count(x => !string.IsNullOrEmpty(x.Argument));
        // IncidenciaPorGasto is a deferred ordering, so this sum walks the source rows again.
        totalIncidencias = IncidenciaPorGasto.Sum(x => x.Value);

        totalDocumentos = await DocumentService.GetConteoDocumentsAsync(filter, false, false, true);

        isLoading = false;
    }
    #endregion

    #region Impacto económico

    /// <summary>
    /// Builds one chart entry per incidence type from the impact rows and records the type with the
    /// largest summed amount.
    /// </summary>
    private async Task LoadImpactoEconomico()
    {
        isLoading = true;
        var impactoPorIncidenciaResult = await DashboardService.GetImpactoPorIncidencia(filter, true);

        TableImpactoData = impactoPorIncidenciaResult.OrderByDescending(x => x.Value);

        if (TableImpactoData != null && TableImpactoData.Any())
        {
            // Value counts only the rows whose Value is set, while both amounts add up every row;
            // rows "A"(Value 1, Amount 10) and "A"(Value null, Amount 5) become "A" with Value 1
            // and Amount 15.
            ImpactoPorIncidencia = TableImpactoData
                .GroupBy(x => x.Argument)
                .Select(g => new ChartDTO
                {
                    Argument = g.Key,
                    Value = g.Count(x => x.Value.HasValue),
                    Amount = g.Sum(x => x.Amount),
                    OriginalAmount = g.Sum(x => x.Amount)
                })
                .ToList()
                .OrderByDescending(x => x.Value);
        }
        else
        {
            ImpactoPorIncidencia = new List<ChartDTO>();
        }

        if (ImpactoPorIncidencia != null && ImpactoPorIncidencia.Any())
        {
            // Picks by Amount, not by the Value the list is sorted on.
            IncidenciaMayorImpacto = ImpactoPorIncidencia.OrderByDescending(x => x.Amount).FirstOrDefault().Argument;
        }
        else
        {
            IncidenciaMayorImpacto = string.Empty;
        }

        isLoading = false;
    }
    #endregion

    #region Empleado

    /// <summary>
    /// Loads the employee view. The services are called with flag true for the chart lists and with
    /// flag false for the single "top employee" records.
    /// </summary>
    private async Task LoadEmpleado()
    {
        isLoading = true;

        var gastosConIncidenciasPorEmpleado = await DashboardService.GetGastosConIncidenciasPorEmpleado(filter, true);
        var dataGastosConIncidenciasPorEmpleado = gastosConIncidenciasPorEmpleado;
        // The top-by-value employee comes from this false-flag list, but the emptiness check below
        // looks only at the true-flag list.
        var gastosConIncidenciasPorEmpleado2 = await DashboardService.GetGastosConIncidenciasPorEmpleado(filter, false);

        if (dataGastosConIncidenciasPorEmpleado != null && dataGastosConIncidenciasPorEmpleado.Any())
        {
            GastosConIncidenciasPorEmpleado = dataGastosConIncidenciasPorEmpleado.OrderByDescending(x => x.Value);
            EmpleadoDataMasGastos = gastosConIncidenciasPorEmpleado2.OrderByDescending(x => x.Value).FirstOrDefault();
        }
        else
        {
            GastosConIncidenciasPorEmpleado = new List<ChartDTO>();
            EmpleadoDataMasGastos = new ChartDTO();
        }

        var incidenciasPorEmpleado = await DashboardService.GetIncidenciasPorEmpleado(filter, true);

        if (incidenciasPorEmpleado != null && incidenciasPorEmpleado.Any())
        {
            IncidenciasPorEmpleado = incidenciasPorEmpleado.OrderByDescending(x => x.Value);
        }
        else
        {
            IncidenciasPorEmpleado = new List<ChartDTO>();
        }

        // Used as returned, with no null or empty check, unlike the lists around it.
        EmpleadosPorIncidencia = (await DashboardService.GetEmpleadosPorIncidencia(filter, true)).OrderByDescending(x => x.Value);

        var incidenciasPorEmpleado2 = await DashboardService.GetIncidenciasPorEmpleado(filter, false);
        if (IncidenciasPorEmpleado != null && IncidenciasPorEmpleado.Any())
        {
            // IncidenciasPorEmpleado is already sorted descending, so this takes its first entry.
            EmpleadoDataMasIncidencias = IncidenciasPorEmpleado.OrderByDescending(x => x.Value).FirstOrDefault();
        }
        else { EmpleadoDataMasIncidencias = new ChartDTO(); }

        if (incidenciasPorEmpleado2 != null && incidenciasPorEmpleado2.Any())
        {
            // Ranked by Amount from the false-flag list, so this record can be a different
            // employee from the one with the most incidences.
            EmpleadoDataMayorImporte = incidenciasPorEmpleado2.OrderByDescending(x => x.Amount).FirstOrDefault();
        }
        else
        {
            EmpleadoDataMayorImporte = new ChartDTO();
        }
        StateHasChanged();
        isLoading = false;
    }
    #endregion

    #region Geografico

    /// <summary>
    /// Turns per-country rows into map bubbles and finds the country and region with the highest
    /// spend.
    /// </summary>
    private async Task LoadGeografico()
    {
        isLoading = true;

        DataSourceMap = new List<BubbleDataSource>();

        geograficoDataPais = await DashboardService.GetDataPorPais(filter, false);

        geograficoDataRegion = await DashboardService.GetDataPorRegion(filter, false);

        foreach (var item in geograficoDataPais)
        {
            // Rows with no country are set to -1 on the row itself, so the lookup below needs an
            // entry for -1.
            if (!item.IdPais.HasValue)
            {
                item.IdPais = -1;
            }

            var region = DashboardBase.countries[item.IdPais.Value];

            // Concat plus ToList copies the whole list on every pass, so the list ends with one
            // bubble per row, in row order.
            DataSourceMap = DataSourceMap.Concat(
                new List<BubbleDataSource>()
            {
                new BubbleDataSource()
                {
                    // The amount is truncated, not rounded: 1234.99 becomes 1234, and a missing
                    // amount becomes 0.
                    Name = region,
                    Value =item.Importe.HasValue?Math.Truncate(item.Importe.Value):decimal.Zero,
                    Docs = item.Gastos,
                    Divisa = HelperService.DivisaFormat(UserInfoService.UserInfo.divisa),
                }
            }).ToList();
        }
        // Both picks return null when their list is empty, because FirstOrDefault finds nothing.
        PaisMayorGasto = geograficoDataPais.OrderByDescending(x => x.Importe).FirstOrDefault();
        ProvinciaMayorGasto = geograficoDataRegion.OrderByDescending(x => x.Importe).FirstOrDefault();
        totalGastosGeografico = geograficoDataPais.Sum(x => x.Gastos);
        StateHasChanged();
        isLoading = false;
    }


    #endregion

    #region Categoria

    /// <summary>
    /// Loads the expense-category view: totals per incidence category, plus the top employee and
    /// the top company by amount.
    /// </summary>
    private async Task LoadCategoria()
    {
        isLoading = true;
        var DocsPorGastoYEmpleado = await DashboardService.GetDocsPorGastoYEmpleado(filter, false);

        var DocsPorSociedadYGasto = await DashboardService.GetDocsPorSociedadYGasto(filter, false);


        var gastosPorIncidenciaYHoras = await DashboardService.GetIncidenciasPorGasto(filter, false);


        // Merges rows that share a label by adding their Value (hours) and Amount (costs), so two
        // "Taxi" rows of 2h/30 and 1h/20 become one row of 3h/50.
        gastosPorIncidenciaYHoras = gastosPorIncidenciaYHoras
                                        .GroupBy(x => x.Argument)
                                        .Select(group => new ChartDTO
                                        {
                                            Argument = group.Key,
                                            Value = group.Sum(x => x.Value),  // Sumar las horas
                                            Amount = group.Sum(x => x.Amount)  // Sumar los costos
                                        })
                                        .ToList(); // Convertir a lista


        if (gastosPorIncidenciaYHoras != null && gastosPorIncidenciaYHoras.Any())
        {

            var ordenados = gastosPorIncidenciaYHoras.OrderByDescending(x => x.Amount);

            // Relabels each merged row as "name (amount €)", for example "Taxi (1,250 €)"; the
            // exact digit grouping depends on the current culture.
            DocsPorGasto = ordenados.OrderByDescending(x => x.Amount)
                        .Select(x => { x.Argument = $"{x.Argument} ({x.Amount:N0} €)"; return x; })
                        .ToList();

            // Runs over the same objects that were just relabeled, so this record's Argument
            // already carries the amount suffix.
            CategoriaMayorGasto = gastosPorIncidenciaYHoras.OrderByDescending(x => x.Amount).OrderByDescending(x => x.Amount).FirstOrDefault();
        }
        else { DocsPorGasto = new List<ChartDTO>(); CategoriaMayorGasto = new ChartDTO(); }

        if (DocsPorGastoYEmpleado != null && DocsPorGastoYEmpleado.Any())
        {
            EmpleadoMayorGasto = DocsPorGastoYEmpleado.OrderByDescending(x => x.Amount).FirstOrDefault();


        }
        else { EmpleadoMayorGasto = new ChartDTO(); }

        if (DocsPorSociedadYGasto != null && DocsPorSociedadYGasto.Any())
        {
            SociedadMayorGasto = DocsPorSociedadYGasto.OrderByDescending(x => x.Amount).FirstOrDefault();
        }
        else { SociedadMayorGasto = new ChartDTO(); }
        StateHasChanged();
        isLoading = false;
    }

    #endregion

    #region sector

    /// <summary>
    /// Loads the supplier view; the user flag read first decides which supplier list is displayed
    /// and where the top and bottom records come from.
    /// </summary>
    private async Task LoadSector()
    {
        isLoading = true;

        esDaldanexInter = await UserInfoService.esDaldanexInter();

        var gastosPorTipo = await DashboardService.GetDocsPorTipologiaProveedor(filter, false);

        DocsPorTipoProveedor = gastosPorTipo.OrderByDescending(x => x.Amount);

        var gastosPorProveedor = await DashboardService.GetDocsPorProveedor(filter, false);


        if (gastosPorProveedor != null && gastosPorProveedor.Any())
        {
            DocsPorProveedor = gastosPorProveedor.OrderByDescending(x => x.Value);
            // Groups supplier rows by Aux and adds up their amounts and counts; the grouped list
            // is left unsorted.
            DocsPorProveedorAgrupado = gastosPorProveedor.GroupBy(x => x.Aux).Select(group => new ChartDTO
            {
                Aux = group.Key,
                Amount = group.Sum(x => x.Amount),  // Sumar los importes
                Value = group.Sum(x => x.Value)     // Sumar las cantidades
            }).ToList();
            // With the flag set, the per-supplier list is replaced by the Aux totals and loses its
            // Value ordering.
            if (esDaldanexInter)
                DocsPorProveedor = DocsPorProveedorAgrupado;
        }
        else { DocsPorProveedor = new List<ChartDTO>(); DocsPorProveedorAgrupado = new List<ChartDTO>(); }
        // Requires both the type list and the grouped list to be non-empty, even though each
        // branch reads only one of them.
        if (DocsPorTipoProveedor != null && DocsPorTipoProveedor.Any() && DocsPorProveedorAgrupado != null && DocsPorProveedorAgrupado.Any())
        {
            if (esDaldanexInter)
                TipologiaProvMayorGasto = DocsPorTipoProveedor.OrderByDescending(x => x.Amount).FirstOrDefault();
            else
                TipologiaProvMayorGasto = DocsPorProveedorAgrupado.OrderByDescending(x => x.Amount).FirstOrDefault();

        }
        else { TipologiaProvMayorGasto = new ChartDTO(); }
        // In both branches the minimum comes from the Aux totals, because with the flag set
        // DocsPorProveedor already holds them.
        if (DocsPorProveedor != null && DocsPorProveedor.Any())
        {
            if (esDaldanexInter)
                ProveedorDataMenorGasto = DocsPorProveedor.OrderBy(x => x.Amount).FirstOrDefault();
            else
                ProveedorDataMenorGasto = DocsPorProveedorAgrupado.OrderBy(x => x.Amount).FirstOrDefault();
        }
        else { ProveedorDataMenorGasto = new ChartDTO(); }
        StateHasChanged();
        isLoading = false;
    }


    #endregion

    #region Sociedad

    /// <summary>
    /// Loads the per-company table and the most frequent incidence.
    /// </summary>
    private async Task LoadSociedad()
    {
        isLoading = true;

        DataTableSociedad = await DashboardService.GetTableSociedadDTO(filter, false);

        if (DataTableSociedad != null && DataTableSociedad.Any())
        {
            // Merges rows of the same company by adding counts and amounts, then sorts by the
            // number of expenses with incidences, highest first.
            DataTableSociedadGrouped = DataTableSociedad.GroupBy(x => x.Sociedad).Select(g => new Audit.Model.DTOs.Dashboards.TableSociedadDTO
            {
                Sociedad = g.Key,
                CantidadGastos = g.Sum(x => x.CantidadGastos), // Sumar la cantidad de gastos
                Importe = g.Sum(x => x.Importe), // Sumar el importe si aplica
                CantidadGastosConIncidencia = g.Sum(x => x.CantidadGastosConIncidencia) // Contar los gastos con incidencia
            }).OrderByDescending(x => x.CantidadGastosConIncidencia).ToList();
        }
        else
        {
            DataTableSociedadGrouped = new List<TableSociedadDTO>();
        }

        // A new true-flag call; the labels here are not the "(n)" labels that LoadIncidencias
        // writes onto its own result.
        var doc = await DashboardService.GetDocsPorIncidencia(filter, true);

        if (doc != null && doc.Any())
        {
            SociedadIncidenciaMasFrecuente = doc.OrderByDescending(x => x.Value).FirstOrDefault().Argument;
        }
        else { SociedadIncidenciaMasFrecuente = string.Empty; }
        StateHasChanged();
        isLoading = false;
    }

    #endregion

    #region Volumen

    /// <summary>
    /// Builds the same company grouping as LoadSociedad but stores it in separate volume fields,
    /// with its own service call and no incidence lookup.
    /// </summary>
    private async Task LoadVolumen()
    {
        isLoading = true;

        DataTableVolumen = await DashboardService.GetTableSociedadDTO(filter, false);

        if (DataTableVolumen != null && DataTableVolumen.Any())
        {
            DataTableVolumenGrouped = DataTableVolumen.GroupBy(x => x.Sociedad).Select(g => new Audit.Model.DTOs.Dashboards.TableSociedadDTO
            {
                Sociedad = g.Key,
                CantidadGastos = g.Sum(x => x.CantidadGastos), // Sumar la cantidad de gastos
                Importe = g.Sum(x => x.Importe), // Sumar el importe si aplica
                CantidadGastosConIncidencia = g.Sum(x => x.CantidadGastosConIncidencia) // Contar los gastos con incidencia
            }).OrderByDescending(x => x.CantidadGastosConIncidencia).ToList();
        }
        else
        {
            DataTableVolumenGrouped = new List<TableSociedadDTO>();
        }
        StateHasChanged();
        isLoading = false;
    }

    #endregion

}
