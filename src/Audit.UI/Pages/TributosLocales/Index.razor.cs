/*
 * Serves the /tributos route. Initialization reads the TRIBUTOS permission, redirects
 * unauthenticated users to Login and, with permission, initializes the filter and loads clients,
 * years, incident types and month names. GetFacturas loads invoice rows from AguaService using the
 * shared filter and showOnlyIssues, sizes the grid page to the row count, and sets isLoading and
 * groupsExpanded around the call. Rows toggled by OnRowSelect feed OnDownloadClick, which exports
 * the selection, or all loaded rows when nothing is selected, to an Excel file the browser saves
 * through JS interop. OpenDocument shows a document by id in a PDF dialog.
 */
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Components.NoContratado;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using System.Net.Http;

namespace Audit.UI.Pages.TributosLocales
{
    [Route("/tributos")]
    public class Index : ComponentBase
    {
        # region Properties

        private const string ITEM_GRID_CONFIG_KEY = "configGridIAE";

        /// <summary>
        /// Raw CSS written on every render. It sizes the grid filter-menu funnel image to 1em and
        /// paints it in currentColor through an inline SVG mask.
        /// </summary>
        private const string FILTER_BUTTON_STYLE =
            "<style>\r\n" +
            "    .dxbl-grid-filter-menu-funnel-btn > .dxbl-image {\r\n" +
            "        display: inline-block;\r\n" +
            "        width: 1em;\r\n" +
            "        height: 1em;\r\n" +
            "        --svg: url(\"data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 12 12'%3E%3Cpath fill='%23000' d='M1 2.5a.5.5 0 0 1 .5-.5h9a.5.5 0 0 1 0 1h-9a.5.5 0 0 1-.5-.5m2 3a.5.5 0 0 1 .5-.5h5a.5.5 0 0 1 0 1h-5a.5.5 0 0 1-.5-.5M5 8a.5.5 0 0 0 0 1h2a.5.5 0 0 0 0-1z'/%3E%3C/svg%3E\");\r\n" +
            "        background-color: currentColor;\r\n" +
            "        -webkit-mask-image: var(--svg);\r\n" +
            "        mask-image: var(--svg);\r\n" +
            "        -webkit-mask-repeat: no-repeat;\r\n" +
            "        mask-repeat: no-repeat;\r\n" +
            "        -webkit-mask-size: 100% 100%;\r\n" +
            "        mask-size: 100% 100%;\r\n" +
            "    }\r\n" +
            "</style>";

        /// <summary>
        /// Starts false, so the first render, made before the user info arrives, takes the
        /// "Servicio no contratado" branch.
        /// </summary>
        bool ACCES = false;
        /// <summary>
        /// Set true by GetFacturas for the duration of a load and cleared in its finally.
        /// </summary>
        bool isLoading;
        bool isLoadingDuplicados;
        /// <summary>
        /// True only while OnDownloadClick runs; its finally resets it.
        /// </summary>
        bool isDownloading;
        
        /// <summary>
        /// Passed to AguaService.GetFacturas along with the filter on each load.
        /// </summary>
        bool showOnlyIssues;
        /// <summary>
        /// Nullable value copied into every group row by OnGroupRowRender. GetFacturas sets it to
        /// false during a load and resets it to null afterwards.
        /// </summary>
        bool? groupsExpanded;
        int GridPageSize;

        [CascadingParameter] private Task<AuthenticationState> authenticationState { get; set; }
        [Inject] private LayoutService LayoutService { get; set; }
        [Inject] private AguaService AguaService { get; set; }
        [Inject] private LanguageService LanguageService { get; set; }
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
        private IEnumerable<FacturaAguaDTO> Items { get; set; } = new List<FacturaAguaDTO>();
        private IList<FacturaAguaDTO> selectedItems = new List<FacturaAguaDTO>();
        private DocumentDTO CurrentDocument { get; set; } = new DocumentDTO();
        private IEnumerable<SociedadDTO> Clientes { get; set; }
        private IEnumerable<TipoDTO> Incidencias { get; set; }
        private IEnumerable<ItemLista> Meses { get; set; }
        private IEnumerable<DuplicadoDTO> Duplicados { get; set; } = new List<DuplicadoDTO>();
        private DevExpress.Blazor.IGrid Grid { get; set; }
        /// <summary>
        /// Layout object kept by the page, separate from the key-based layout storage used by
        /// LayoutService elsewhere.
        /// </summary>
        private GridLayout Layout { get; set; } = new GridLayout();
        private int[] Years { get; set; }

        # endregion

        private bool DownloadIsDisabled =>
            QueryIsDisabled || Items == null || !Items.Any();

        /// <summary>
        /// Read fresh on each access, so it tracks filter.AllowQuery without a stored copy.
        /// </summary>
        private bool QueryIsDisabled => !filter.AllowQuery;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "IAE")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            builder.AddMarkupContent(4, FILTER_BUTTON_STYLE);

            // Separate sequence numbers per branch (5-6 versus 7-8) make Blazor replace the notice
            // component when ACCES changes, rather than only updating its Title.
            if (ACCES)
            {
                builder.OpenComponent<ServicioNoContratado>(5);
                builder.AddComponentParameter(6, "Title", "Servicio no disponible");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ServicioNoContratado>(7);
                builder.AddComponentParameter(8, "Title", "Servicio no contratado");
                builder.CloseComponent();
            }
        }

        #region blazor-dx-grid-toolbar
        /// <summary>
        /// Requires Grid to be assigned and opens the DevExpress column chooser on it.
        /// </summary>
        private void ColumnChooserButton_Click() => Grid.ShowColumnChooser();
        #endregion

        #region blazor-dx-grid

        void OnGroupRowRender(GroupRowRenderEventArgs args)
        {
            // Copies groupsExpanded onto the group row as it renders, so group rows rendered
            // during a load receive false.
            args.Expanded = groupsExpanded;
        }

        void RowRender(RowRenderEventArgs<DocumentDTO> args)
        {
            // Expandable only when Helper.esAudit or Helper.esDuplicado is true for the row's
            // DocumentDTO.
            args.Expandable = Helper.esAudit(args.Data) || Helper.esDuplicado(args.Data);
        }
        #endregion

        #region On Initialized

        protected override async Task OnInitializedAsync()
        {
            var authState = await authenticationState;

            UserDTO usuario = await UserInfoService.GetUserInfoAsync();
            // Set before the authentication check, so it is updated even when the user is then
            // redirected to Login.
            ACCES = usuario.Permisos.TRIBUTOS;

            if (!authState.User.Identity.IsAuthenticated)
                UriHelper.NavigateTo("Login", false);
            else
            {
                if (ACCES)
                {
                    try
                    {
                        // The filter is initialized and rendered first, so QueryIsDisabled is
                        // correct before the lookup lists arrive.
                        await filter.InitializeAsync();
                        StateHasChanged();

                        Clientes = await ClientService.GetClientesAsync();

                        Years = await DocumentService.GetYearsAsync();

                        Incidencias = await DocumentService.GetTiposIncidenciasAsync(LocalStorageService);

                        // Twelve items with Id 1 to 12, named by the current culture. Under a
                        // Spanish culture, for example, Id 1 gets "enero".
                        Meses = Enumerable.Range(1, 12).Select(mes => new ItemLista { Id = mes, Nombre = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(mes) }).ToList();

                        StateHasChanged();
                    }
                    catch (HttpRequestException)
                    {
                        // An HTTP failure in any of the loads sends the user to Logout, and lists
                        // already assigned keep their values.
                        UriHelper.NavigateTo("Logout", false);
                    }
                }
            }
        }

        #endregion

        private async Task GetFacturas()
        {
            // Both flags are set before the await, so any render during the request sees the
            // loading state with groups collapsed.
            isLoading = true;
            groupsExpanded = false;

            try
            {
                // The service receives the whole filter object and the showOnlyIssues flag.
                Items = await AguaService.GetFacturas(filter, showOnlyIssues);
                // The page size equals the row count, so all loaded rows fit on one page. For
                // example, 240 invoices give GridPageSize 240.
                GridPageSize = Items.Count();

            }
            catch (HttpRequestException)
            {
                // An HTTP failure sends the user to Logout, and Items keeps whatever it held
                // before the call.
                UriHelper.NavigateTo("Logout", false);
            }
            finally
            {
                // The finally block runs on success and on failure alike. Either way the loading
                // flag clears, groupsExpanded returns to null and the page re-renders.
                isLoading = false;
                groupsExpanded = null;
                StateHasChanged();
            }
        }

        private async Task OnDownloadClick()
        {
            // There is no catch here. If export or the JS call throws, the finally still clears
            // isDownloading and re-renders before the exception propagates.
            isDownloading = true;
            try
            {
                // The ddMMyyyyHHmmss format gives 14 digits of local time: day, month, four-digit
                // year, then 24-hour hours, minutes and seconds.
                string fileName = $"Water_{DateTime.Now.ToString("ddMMyyyyHHmmss")}.xlsx";

                byte[] file;

                // The selection takes priority. With three rows selected only those three are
                // exported, and with none selected every row in Items is.
                if(selectedItems != null && selectedItems.Any())
                {
                    IEnumerable<FacturaAguaDTO> Datos = selectedItems;
                    file = ExcelHelper.CreateGeneric<FacturaAguaDTO>.Create(Datos, false);

                }
                else
                {
                    file = ExcelHelper.CreateGeneric<FacturaAguaDTO>.Create(Items, false);

                }
                    // The bytes are Base64-encoded to pass through JS interop as text, and the
                    // browser-side saveAsFile function receives the file name and that string.
                    await js.InvokeAsync<object>("saveAsFile", fileName, Convert.ToBase64String(file));
            }
            finally
            {
                isDownloading = false;
                StateHasChanged();
            }
        }

        async Task OpenDocument(int idTicket)
        {
            // The dialog title is the localized DOCUMENTO text followed by the id, so id 42 gives
            // that text plus " 42". The same id is passed to the Pdf component as DocumentId.
            await DialogService.OpenAsync<Pdf>($"{LanguageService.DOCUMENTO} {idTicket}", new Dictionary<string, object> { { "DocumentId", idTicket } }, new DialogOptions { Width = "1024px", Height = "768px", Resizable = true, Draggable = true });
        }
        private void OnRowSelect(FacturaAguaDTO row)
        {
            // Recreates the list if it was set to null, so the toggle below never dereferences
            // null.
            if (selectedItems == null)
                selectedItems = new List<FacturaAguaDTO>();

            // A row that Contains reports as present is removed, otherwise it is added. Two clicks
            // on the same row cancel out, and the result decides what OnDownloadClick exports.
            if (selectedItems.Contains(row))
            {
                selectedItems.Remove(row);
            }
            else
            {
                selectedItems.Add(row);
            }
        }
    }
}
