/*
 * Blazor page at /audit/reports that loads several reporting datasets into pivot views and exports
 * them as Excel files. On start it checks the AUDIT permission, prepares the injected filter and
 * begins loading the client list. Each Get*Async method hands a service call and an assignment to
 * LoadDataAsync, which shows a loading state around the fetch and goes to Logout when the request
 * fails. Each Download*Report method builds bytes from its current data source with
 * PivotHelper.Create and passes them to OnDownloadClick, which names the file and saves it through
 * JavaScript. Every reporting query receives the same filter instance, so its values decide what
 * each load returns.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using Cloudcrate.AspNetCore.Blazor.Browser.Storage;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Radzen;
using Syncfusion.Blazor.PivotView;

namespace Audit.UI.Pages.Audit_Analytics
{
    [Route("/audit/reports")]
    public partial class Reports : ComponentBase
   {
        [Inject] private LanguageService LanguageService { get; set; }
        [Inject] private LocalStorageService LocalStorageService { get; set; }
        [Inject] private UserInfoService UserInfoService { get; set; }
        [Inject] private ClientService ClientService { get; set; }
        [Inject] private DocumentService DocumentService { get; set; }
        [Inject] private ReportingService ReportingService { get; set; }
        [Inject] private LocalStorage storage { get; set; }
        [Inject] private Filter filter { get; set; }
        [Inject] private TooltipService tooltipService { get; set; }
        [Inject] private DialogService DialogService { get; set; }
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private ILoginService login { get; set; }
        [Inject] NavigationManager UriHelper { get; set; }
        [Inject] HttpClient client { get; set; }
        /// <summary>
        /// Awaited once in OnInitializedAsync and handed to HelperService.ManageAuth.
        /// </summary>
        [CascadingParameter] private Task<AuthenticationState> authenticationState { get; set; }

        public SfPivotView<ReportingDTO> Pivot;
        public SfPivotView<ReportingGastosDTO> PivotReportingGastos;
        public SfPivotView<ReportingGeograficoDTO> PivotReportingGeografico;
        public SfPivotView<ReportingEmpleadoDTO> PivotReportingEmpleado;
        public SfPivotView<ReportingFechaDTO> PivotReportingFecha;

        /// <summary>
        /// Each data source stays null until its loader assigns it, so a download before loading
        /// hands null to PivotHelper.Create.
        /// </summary>
        private IEnumerable<SociedadDTO> Clientes { get; set; }
        private IEnumerable<ReportingDTO> PivotDataSource { get; set; }
        private IEnumerable<ReportingGastosDTO> PivotGastosDataSource { get; set; }
        private IEnumerable<ReportingGeograficoDTO> PivotGeograficoDataSource { get; set; }
        private IEnumerable<AnalisisIncidenciasDTO> PivotAnalisisIncidenciasDataSource { get; set; }
        private IEnumerable<ReportingEmpleadoDTO> PivotReportingEmpleadoDataSource { get; set; }
        private IEnumerable<ReportingFechaDTO> PivotFechaDataSource { get; set; }

        private bool isLoading;
        private bool isDownloading;
        /// <summary>
        /// Holds the result of ManageAuth for the AUDIT permission.
        /// </summary>
        private bool Access;
        public Syncfusion.Blazor.Theme Theme { get; set; }
        public List<ReportingDTO> Data = new List<ReportingDTO>();

        protected override async Task OnInitializedAsync()
        {
            // The lambda picks the AUDIT flag from the user's permissions as the one to check.
            bool auth = await HelperService.ManageAuth(await authenticationState, permisos => permisos.AUDIT, UriHelper, UserInfoService);
            Access = auth;
            await filter.InitializeAsync();
            // A start date more than four years before today is replaced by today. For example, a
            // date five years back is before the cutoff and becomes today, while one three years
            // back is kept.
            if(filter.Desde < DateTime.Today.AddYears(-4))
            {
                filter.Desde = DateTime.Today;
            }
            // Renders the access result and the adjusted filter before the client list arrives.
            StateHasChanged();

            // GetClientes is async void and is not awaited, so initialization finishes before
            // Clientes is assigned.
            GetClientes();
        }

        /// <summary>
        /// Sets isLoading and re-renders, awaits the supplied fetch, passes the result to the
        /// assignment, then clears isLoading and re-renders. An HttpRequestException sends the user
        /// to Logout, and any other exception propagates to the caller.
        /// </summary>
        private async Task LoadDataAsync<T>(Func<Task<T>> loadDataFunc, Action<T> assignDataAction)
        {
            isLoading = true;
            StateHasChanged();
            try
            {
                var data = await loadDataFunc();
                assignDataAction(data);
                isLoading = false;
                StateHasChanged();
            }
            catch (HttpRequestException)
            {
                UriHelper.NavigateTo("Logout");
            }
        }

        /// <summary>
        /// Each loader queries with the current filter and stores the result in the data source for
        /// its tab.
        /// </summary>
        private async void GetDataAsync() => await LoadDataAsync(() => ReportingService.GetDataAsync(filter), data => PivotDataSource = data);
        private async void GetDataGastosAsync() => await LoadDataAsync(() => ReportingService.GetDataGastosAsync(filter), data => PivotGastosDataSource = data);
        private async void GetDataGeograficoAsync() => await LoadDataAsync(() => ReportingService.GetDataGeograficoAsync(filter), data => PivotGeograficoDataSource = data);
        private async void GetDataEmpleadosAsync() => await LoadDataAsync(() => ReportingService.GetDataEmpleadosAsync(filter), data => PivotReportingEmpleadoDataSource = data);
        private async void GetDataFechasAsync() => await LoadDataAsync(() => ReportingService.GetDataFechasAsync(filter), data => PivotFechaDataSource = data);
        /// <summary>
        /// Incidents come from DocumentService, not ReportingService, and fill the source used by
        /// DownloadIncidenciasReport.
        /// </summary>
        private async void GetDataIncidenciasAsync() => await LoadDataAsync(() => DocumentService.GetDataIncidenciasAsync(filter), async data => PivotAnalisisIncidenciasDataSource = data);
        private async void GetClientes() => await LoadDataAsync(() => ClientService.GetClientesAsync(), data => Clientes = data);
        private async void ActiveTabIndexChanged(){ }
        /// <summary>
        /// Maps the report key to a file-name part, builds the bytes, and sends them to the
        /// browser. The finally block clears isDownloading and re-renders even when the key is
        /// unknown or saving fails.
        /// </summary>
        private async Task OnDownloadClick(string reportType, Func<byte[]> dataSourceCreator)
        {
            isDownloading = true;
            try
            {
                // An unknown key throws ArgumentException before dataSourceCreator runs, so no
                // workbook is built.
                string dataSourceName = reportType switch
                {
                    "Proveedor" => "Tipo_Proveedor",
                    "Gasto" => "Tipo_Gasto",
                    "Geografico" => "Geografico",
                    "Empleado" => "Empleados",
                    "Fecha" => "Fechas",
                    "Incidencias" => "Incidencias",
                    _ => throw new ArgumentException("Invalid report type", nameof(reportType))
                };

                // The timestamp is local time with day, month, year, hours, minutes and seconds
                // run together, giving names such as Reporting_Tipo_Gasto_ddMMyyyyHHmmss.xlsx.
                string fileName = $"Reporting_{dataSourceName}_{DateTime.Now:ddMMyyyyHHmmss}.xlsx";
                byte[] result = dataSourceCreator();
                // The bytes are sent as a Base64 string to the page's saveAsFile JavaScript
                // function along with the file name.
                await this.js.InvokeAsync<object>("saveAsFile", fileName, Convert.ToBase64String(result));
            }
            finally
            {
                isDownloading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Each download wrapper pairs a report key from OnDownloadClick with the data source its
        /// loader fills.
        /// </summary>
        private async Task DownloadProveedorReport() => await OnDownloadClick("Proveedor", () => PivotHelper.Create(PivotDataSource));
        private async Task DownloadGastoReport() => await OnDownloadClick("Gasto", () => PivotHelper.Create(PivotGastosDataSource));
        private async Task DownloadGeograficoReport() => await OnDownloadClick("Geografico", () => PivotHelper.Create(PivotGeograficoDataSource));
        private async Task DownloadEmpleadoReport() => await OnDownloadClick("Empleado", () => PivotHelper.Create(PivotReportingEmpleadoDataSource));
        private async Task DownloadFechaReport() => await OnDownloadClick("Fecha", () => PivotHelper.Create(PivotFechaDataSource));
        private async Task DownloadIncidenciasReport() => await OnDownloadClick("Incidencias", () => PivotHelper.Create(PivotAnalisisIncidenciasDataSource));
            
    }
}
