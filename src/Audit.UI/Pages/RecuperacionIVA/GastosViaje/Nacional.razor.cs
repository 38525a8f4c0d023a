/*
 * Code-behind for the domestic VAT-recovery page. On start it checks the RECUPERACION_IVA
 * permission and, if granted, prepares the shared filter, the saved grid layout, the client list
 * and the incident types. A query runs a count check first and fills Items only when that check
 * passes. Items and selectedItems decide which rows the Excel export covers, and expanding an
 * invoice row fills detalleFactura. Grid layout is saved to and restored from one storage key.
 */
using Audit.Model;
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Components;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using System.Linq;
using System.Security.Cryptography;
using static Audit.Model.DTOs.UserDTO;

namespace Audit.UI.Pages.RecuperacionIVA.GastosViaje
{
    [Route("/recuperacion-iva/nacional")]
    public partial class Nacional
    {
        /// <summary>
        /// The same key goes to LoadLayout, SaveLayout and RestoreLayout, so all three act on one
        /// stored grid configuration.
        /// </summary>
        private const string ITEM_GRID_CONFIG_KEY = "configGridDocsNacional";

        #region "Inject"
        [Inject] private LayoutService LayoutService { get; set; }
        [Inject] private LanguageService LanguageService { get; set; }
        [Inject] private RecuperacionIVAService RecuperacionIVAService { get; set; }
        [Inject] private UserInfoService UserInfoService { get; set; }
        [Inject] private LocalStorageService LocalStorageService { get; set; }
        [Inject] private ClientService ClientService { get; set; }
        [Inject] private DocumentService DocumentService { get; set; }
        [Inject] private Filter filter { get; set; }
        [Inject] private DialogService DialogService { get; set; }
        [Inject] private IJSRuntime js { get; set; }
        [Inject] private ILoginService login { get; set; }
        [Inject] private NavigationManager UriHelper { get; set; }
        [Inject] private HttpClient client { get; set; }
        #endregion
        #region variables
        /// <summary>
        /// Awaited once in OnInitializedAsync and handed to HelperService.ManageAuth.
        /// </summary>
        [CascadingParameter] private Task<AuthenticationState> authenticationState { get; set; }

        private IEnumerable<SociedadDTO> Clientes { get; set; }
        private IEnumerable<TipoDTO> Incidencias { get; set; }
        private DocumentDTO CurrentDocument { get; set; } = new DocumentDTO();
        private IEnumerable<RecupIvaDTO> Items { get; set; } = new List<RecupIvaDTO>();
        private IEnumerable<DuplicadoDTO> Duplicados { get; set; } = new List<DuplicadoDTO>();
        private RecupIvaDTO CurrentFactura;
        private IEnumerable<RecupIvaDTO> detalleFactura;
        private IList<RecupIvaDTO> selectedItems = new List<RecupIvaDTO>();
        private IGrid Grid { get; set; }
        private GridLayout Layout { get; set; } = new();
        /// <summary>
        /// Starts true and is passed both to the count check and to the fetch, so both calls use
        /// the same issue filter.
        /// </summary>
        private bool showOnlyIssues = true;
        private bool isLoading = false;
        private bool isLoadingDuplicados = false;
        private bool isDownloading = false;
        /// <summary>
        /// Null by default and copied into each group row by OnGroupRowRender. GetDocuments sets it
        /// to false while loading and then back to null.
        /// </summary>
        private bool? groupsExpanded = default;
        private bool Access = false;
        /// <summary>
        /// Set to the number of fetched rows after each query; for example, 240 rows gives 240.
        /// </summary>
        private int GridPageSize = default;
        #endregion
        private void ColumnChooserButton_Click() => Grid.ShowColumnChooser();

        /// <summary>
        /// Every group row takes the current groupsExpanded value, including null.
        /// </summary>
        private void OnGroupRowRender(GroupRowRenderEventArgs args) => args.Expanded = groupsExpanded;

        /// <summary>
        /// A document row is expandable only when Helper.esAudit or Helper.esDuplicado returns true
        /// for it.
        /// </summary>
        private void RowRender(RowRenderEventArgs<DocumentDTO> args) => args.Expandable = Helper.esAudit(args.Data) || Helper.esDuplicado(args.Data);

        protected override async Task OnInitializedAsync() {
            // ManageAuth receives a selector that picks the RECUPERACION_IVA permission;
            // everything after it runs only when access is granted.
            Access = await HelperService.ManageAuth(await authenticationState, permisos => permisos.RECUPERACION_IVA, UriHelper, UserInfoService);
            if (Access) {
                await filter.InitializeAsync();
                // A render is requested before LoadLayout is given the Grid reference, and again
                // once the lookup lists arrive.
                StateHasChanged();
                LayoutService.LoadLayout(ITEM_GRID_CONFIG_KEY, Grid);
                Clientes = await ClientService.GetClientesAsync();
                Incidencias = await DocumentService.GetTiposIncidenciasAsync(LocalStorageService);
                StateHasChanged();
            }

        }


        private async Task GetDocuments() {
            isLoading = true;
            groupsExpanded = false;

            // The row query runs only when FetchCountData returns true. Otherwise Items and
            // GridPageSize keep their previous values.
            if (await DocumentService.FetchCountData(DialogService, 500_000, 10_000, 0.00078, filter, showOnlyIssues, ivaService: true, nacional: true)) {
                Items = await RecuperacionIVAService.GetDocumentsAsync(filter, showOnlyIssues, true);
                GridPageSize = Items.Count();
            };
            isLoading = false;
            groupsExpanded = default;
            StateHasChanged();


        }

        async Task OnDownloadClick() {
            isDownloading = true;
            try
            {
                // The name carries day, month, year, hours, minutes and seconds, so repeated
                // downloads get distinct names down to the second.
                string fileName = $"nacional_{DateTime.Now:ddMMyyyyHHmmss}.xlsx";
                byte[] excel;

                // Exports only the ticked rows when any are selected, otherwise every loaded row.
                IEnumerable<RecupIvaDTO> rows = selectedItems != null && selectedItems.Any() ? selectedItems : Items;

                // One awaited call per row, in sequence. The URL is written onto the row objects
                // themselves, so rows shown in the grid keep it afterwards.
                foreach(RecupIvaDTO row in rows) {
                    row.URL = await DocumentService.GetPdfFactura(row.IdFactura, true);
                }

                excel = ExcelHelper.CreateGeneric<RecupIvaDTO>.Create(rows);

                // The workbook is sent to the browser function saveAsFile as a Base64 string.
                await js.InvokeAsync<object>("saveAsFile", fileName, Convert.ToBase64String(excel));
            }
            finally
            {
                // Runs even when a PDF lookup or the export throws, so the download flag is always
                // cleared.
                isDownloading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Data that is not a DocumentDTO is ignored. The flag is set before the PUT and reverted
        /// when the response is not a success status; bool.ToString sends "True" or "False".
        /// </summary>
        public async Task RevisadoChanged(bool value, object data) {
            DocumentDTO document = data as DocumentDTO;
            if(document != null) {
                document.Revisado = value;
                if (!(await client.PutAsync($"ExpenseCheck?idTicket={document.id}&revisado={value.ToString()}", null)).IsSuccessStatusCode)
                    document.Revisado = !value;
            }
        }

        private async Task OpenDocument(int idTicket) {
            await DialogService.OpenAsync<Pdf>($"{LanguageService.DOCUMENTO} {idTicket}", new Dictionary<string, object> { { "DocumentId", idTicket } }
                , new DialogOptions() { Width = "1024px", Height = "768px", Resizable = true, Draggable = true });
        }
        /// <summary>
        /// Same dialog as OpenDocument, plus esFactura set to true.
        /// </summary>
        private async Task OpenDocumentFactura(int idTicket) {
            await DialogService.OpenAsync<Pdf>($"{LanguageService.DOCUMENTO} {idTicket}", new Dictionary<string, object> { { "DocumentId", idTicket }, { "esFactura", true } }
                , new DialogOptions() { Width = "1024px", Height = "768px", Resizable = true, Draggable = true });
        }

        private async Task OpenValidDocuments(RecupIvaDTO doc) {
            // A null result opens nothing. Otherwise the id opens through OpenDocument, without
            // the invoice flag.
            var result = await DocumentService.GetValidDocumentAsync(doc.idProveedor, doc.idTipo, doc.idGrupo);

            if(result != null) {
                await OpenDocument((int)result);
            }
        }

        /// <summary>
        /// Toggles membership. List.Contains and Remove use the type's default equality, so a row
        /// is matched by reference unless RecupIvaDTO overrides Equals.
        /// </summary>
        private void OnRowSelect(RecupIvaDTO row) {
            if(selectedItems == null) {
                selectedItems = new List<RecupIvaDTO>();
            }
            if(selectedItems.Contains(row)) {
                selectedItems.Remove(row);
            }
            else {
                selectedItems.Add(row);
            }
        }
        /// <summary>
        /// Download is disabled when the filter forbids querying or no rows are loaded.
        /// </summary>
        private bool DownloadIsDisabled => QueryIsDisabled || Items == null || !Items.Any();
        private bool QueryIsDisabled => !filter.AllowQuery;

        private async void SaveLayout() {
            await LayoutService.SaveLayout(ITEM_GRID_CONFIG_KEY, Grid);
        }

        private async void RestoreLayout() {
            // Built-in default layout with page size 12 and eleven columns. Proveedor has only a
            // minimum width, and Divisa is hidden. StateHasChanged is passed along so the page can
            // re-render after the restore.
            string layout = @"{
  ""LayoutKey"": ""LayoutDocsNacional"",
  ""Layout"": {
    ""PageSize"": 12,
    ""Columns"": [
      {
        ""Width"": ""66"",
        ""FieldName"": ""RecupIvaDTO""
      },
      {
        ""Width"": ""108"",
        ""FieldName"": ""IdFactura""
      },
      {
        ""MinWidth"": ""136"",
        ""FieldName"": ""Proveedor""
      },
      {
        ""Width"": ""220"",
        ""FieldName"": ""TipoProveedor""
      },
      {
        ""Width"": ""138"",
        ""FieldName"": ""PaisProveedor""
      },
      {
        ""Width"": ""166"",
        ""FieldName"": ""Referencia""
      },
      {
        ""Width"": ""115"",
        ""FieldName"": ""FacturaFecha""
      },
      {
        ""Width"": ""160"",
        ""FieldName"": ""CuotaIVA""
      },
      {
        ""Width"": ""107"",
        ""FieldName"": ""Importe""
      },
      {
        ""Visible"": false,
        ""Width"": ""110"",
        ""FieldName"": ""Divisa""
      },
      {
        ""Width"": ""84"",
        ""FieldName"": ""id""
      }
    ]
  }
}";

            await LayoutService.RestoreLayout(ITEM_GRID_CONFIG_KEY, layout, Grid, StateHasChanged);
        }

        /// <summary>
        /// Loads the tickets that belong to the invoice. When there are none, the invoice row
        /// itself becomes the only detail row, with IdTicket set to IdFactura.
        /// </summary>
        private async void MainRowExpand(RecupIvaDTO doc) {
            detalleFactura = await RecuperacionIVAService.GetDocumentsByFactura(doc.IdFactura);
            if(detalleFactura == null || !detalleFactura.Any()) {
                doc.IdTicket = doc.IdFactura;
                detalleFactura = new List<RecupIvaDTO> { doc };
            }
            StateHasChanged();
        }

        private async void TiquesRowExpand(RecupIvaDTO doc) {
            // Only requests a re-render; no data is loaded here.
            StateHasChanged();
        }

        /// <summary>
        /// Every detail row can be expanded.
        /// </summary>
        private void TiquesRowRender(RowRenderEventArgs<RecupIvaDTO> args) => args.Expandable = true;
    }
}
