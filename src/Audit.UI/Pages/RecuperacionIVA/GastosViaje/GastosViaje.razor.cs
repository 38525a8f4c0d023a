/*
 * Code-behind for a dashboard page that checks access, prepares the shared filter and lookup
 * lists, and then loads each section only when its Load method is called. Every Load method sets
 * isLoading, fetches rows from DashboardService using the injected filter, sorts or reshapes them
 * for grids and charts, and clears isLoading. The evolution and company loads also precompute a
 * recovered-percentage total, which the custom-summary handlers later hand to the grids. Any shown
 * grid can be exported to an .xlsx file built in memory and saved through JavaScript interop.
 */
using Audit.Model.DTOs;
using Audit.Model.DTOs.Dashboards;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Radzen;
using System.Net.Http;
using System.Net.Http.Json;
using static Audit.Model.DTOs.DashboardFilterDTO;
using static Audit.Model.DTOs.UserDTO;

namespace Audit.UI.Pages.RecuperacionIVA.GastosViaje
{
    public partial class GastosViaje
    {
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
        private DialogService DialogService { get; set; }
        [Inject]
        private LanguageService LanguageService { get; set; }
        [Inject]
        private UserInfoService UserInfoService { get; set; }
        [Inject]
        private Filter filter { get; set; }
        [Inject]
        private IJSRuntime js { get; set; }
        [Inject]
        private NavigationManager UriHelper { get; set; }
        [Inject]
        private HttpClient client { get; set; }
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        private DashboardGeograficoDTO CurrentRowGeografico = new DashboardGeograficoDTO();
        public IEnumerable<BubbleDataSource> DataSourceMap { get; set; } = new List<BubbleDataSource>();
        public string BubbleColor { get; set; } = "#97C792";
        public string ShapeColor { get; set; } = "#537F9E";
        public string TooltipFill { get; set; } = "#1C3B51";
        public string BorderColor { get; set; } = "white";
        private bool GenericLoad = true;
        /// <summary>
        /// Read from LanguageService.IVA_RECUPERADO when the instance is created, then inserted
        /// into the map tooltip text.
        /// </summary>
        private string IvaRecupString = LanguageService.IVA_RECUPERADO;

        private IEnumerable<SociedadDTO> Clientes { get; set; }

        /// <summary>
        /// Queries are disabled whenever the shared filter does not allow them.
        /// </summary>
        private bool QueryIsDisabled
        {
            get
            {
                return !filter.AllowQuery;
            }
        }

        private IGrid Grid { get; set; }

        private string TooltipFormat
        {
            get
            {
                // The ${Name}, ${Value} and ${Divisa} placeholders match the BubbleDataSource
                // properties filled in LoadGeografico.
                return "${Name} - " + IvaRecupString + ": ${Value} ${Divisa}";
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // Passes the RECUPERACION_IVA permission selector so the auth helper can check this
            // page's access, with the navigation manager available to it.
            var Acc = await HelperService.ManageAuth(await authenticationState, permisos => permisos.RECUPERACION_IVA, UriHelper, UserInfoService);
            Access = Acc;
            await filter.InitializeAsync();
            Clientes = await ClientService.GetClientesAsync();
            Incidencias = await DocumentService.GetTiposIncidenciasAsync(LocalStorageService);
            // The first render shows the loaded lists while GenericLoad is still true; the second
            // render runs after the flag is cleared.
            StateHasChanged();
            GenericLoad = false;
            StateHasChanged();
        }
        private async Task LoadEvolucion()
        {
            isLoading = true;
	        DataTableEvolucion = await DashboardService.GetTableEvolucionDTO(filter, false);
	        DataTableRemesa = await DashboardService.GetDataRemesaDTO(filter, false);
            // Example: recovered totals 250 and recoverable totals 1000 give 25. A recoverable
            // total of zero yields 0 instead of dividing by zero.
            decimal totalColumn = (decimal)DataTableEvolucion.Sum(x => x.IvaRecuperado);
            decimal secondColumn = (decimal)DataTableEvolucion.Sum(x => x.IvaRecuperable);
            PorcentajeRecuperadoEvolucion = secondColumn != 0 ? (totalColumn * 100) / secondColumn : 0;
            isLoading = false;
        }

        private void CustomSummaryEvolucion(GridCustomSummaryEventArgs e)
        {
            // Returns the value stored by the last LoadEvolucion call, so that method must run
            // before this summary is meaningful.
            e.TotalValue = PorcentajeRecuperadoEvolucion;
        }

        private async Task LoadSociedades()
        {
            isLoading = true;
            var dataTableSociedades = await DashboardService.GetTableIvaSociedadesDTO(filter, false);
            // Both orderings come from the same fetched rows. The sums below do not depend on the
            // order.
            DataTableSociedades = dataTableSociedades.OrderByDescending(x => x.IvaRecuperado);
            DataTableSociedadesOrderIvaRecup = dataTableSociedades.OrderByDescending(x => x.IvaRecuperable);
            DataTableSociedadesDetail = await DashboardService.GetTableIvaSociedadesDetailDTO(filter, false);
            decimal totalColumn = (decimal)DataTableSociedadesOrderIvaRecup.Sum(x => x.IvaRecuperado);
            decimal secondColumn = (decimal)DataTableSociedadesOrderIvaRecup.Sum(x => x.IvaRecuperable);
            PorcentajeRecuperadoSociedades = secondColumn != 0 ? (totalColumn * 100) / secondColumn : 0;
            isLoading = false;
        }

        private void CustomSummarySociedades(GridCustomSummaryEventArgs e)
        {
            e.TotalValue = PorcentajeRecuperadoSociedades;
        }
        private async Task LoadGeografico()
        {
            isLoading = true;
            var geograficoPais = await DashboardService.GetTableIvaPaisDTO(filter, false);
            // Sorted by recoverable VAT, highest first. The foreach below enumerates this
            // ordering.
            geograficoDataPais = geograficoPais.OrderByDescending(x => x.IvaRecuperable);

            geograficoDataRegion = await DashboardService.GetTableIvaRegionDTO(filter, false);
            // Reset so each load builds the bubbles from scratch rather than adding to the
            // previous run.
            DataSourceMap = new List<BubbleDataSource>();
            foreach (var item in geograficoDataPais)
            {
                // A country row without an id gets -1, and the row itself is changed, so the
                // countries lookup always receives a key.
                if (!item.IdPais.HasValue)
                    item.IdPais = -1;
                string name = DashboardBase.countries[item.IdPais.Value];
                // Adds one bubble per country. Value is truncated toward zero, so 1234.56 becomes
                // 1234, and a null becomes 0. The EUR symbol replaces the row's currency whenever
                // the symbol table has an EUR entry.
                DataSourceMap = DataSourceMap.Concat(new List<BubbleDataSource>
                {
                    new BubbleDataSource{
                        Name = name,
                        Value = item.IvaRecuperado.HasValue ? Math.Truncate(item.IvaRecuperado.Value) : 0,
                        Docs = item.Gastos,
                        Divisa = HelperService.currencySymbol.ContainsKey("EUR") ? HelperService.currencySymbol["EUR"] : item.Divisa
                    }
                }).ToList();
            }
            isLoading = false;
        }

        private async Task LoadSector()
        {
            isLoading = true;
            var datatableSector = await DashboardService.GetDataSectorDTO(filter, false);
            // Rows are converted to TableSectorDTO. The chart gets them in ascending Value order,
            // and the table gets the same rows in descending Amount order.
            DataTableSectorChart = datatableSector.Select(x => HelperService.ConvertTo<TableSectorDTO>(x)).OrderBy(x => x.Value)
                .ToList();
            DataTableSector = DataTableSectorChart.OrderByDescending(x => x.Amount);
            isLoading = false;
        }
        private async Task LoadOpcionMejora()
        {
            isLoading = true;
            DataTableOpcionMejora = await DashboardService.GetTableOpcionesMejoraDTO(filter, false);
            isLoading = false;
        }
        private async Task LoadDocumentacion()
        {
            isLoading = true;
            // Reuses the company and evolution endpoints, here ordered by
            // documentation-recoverable VAT.
            var DataTable = await DashboardService.GetTableIvaSociedadesDTO(filter, false);
            DataTableDocumentacion = DataTable.OrderByDescending(x => x.IvaRecuperableDocumentacion);
            DataTableDocumentacionAño = await DashboardService.GetTableEvolucionDTO(filter, false);
            isLoading = false;
        }
        private async Task OnDownloadClick<T>(IEnumerable<T> rows)
        {
            // The finally block resets the flag and re-renders even if building or saving the file
            // throws.
            isDownloading = true;
            try
            {
                var daldanexInter = await UserInfoService.esDaldanexInter();

                // The timestamp is precise to the second, so two exports in the same second share
                // a name.
                var fileName = $"Report_{DateTime.Now:ddMMyyyyHHmmss}.xlsx";
                var bytes = ExcelHelper.CreateGeneric<T>.Create(rows, daldanexInter);
                // The bytes are Base64-encoded because they are passed to the saveAsFile script as
                // a string along with the file name.
                await js.InvokeAsync<object>(
                    "saveAsFile",
                    fileName,
                    Convert.ToBase64String(bytes));
            }
            finally
            {
                isDownloading = false;
                StateHasChanged();
            }
        }
    }
}
