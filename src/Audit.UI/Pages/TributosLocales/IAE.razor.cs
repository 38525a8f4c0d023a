/*
 * Serves the IAE local-tax route. On initialization it reads the current user's TRIBUTOS
 * permission and sends unauthenticated users to Login. With the permission, it initializes the
 * shared filter and loads clients, years, incident types and a month list, and any HTTP failure
 * there sends the user to Logout. Every render writes the page title and a CSS block for the grid
 * filter button, and adds the not-contracted notice while ACCES is false. The column chooser and
 * layout save and restore all act on Grid, with save and restore sharing one storage key, and row
 * clicks toggle entries in selectedItems.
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
using Tributos.Model.DTOs;

namespace Audit.UI.Pages.TributosLocales
{
    [Route("/tributos/iae")]
    public class IAE : ComponentBase
    {
        # region Properties

        /// <summary>
        /// Storage key shared by SaveLayout and RestoreLayout. Both must use the same value for a
        /// restore to pick up what was last saved.
        /// </summary>
        private const string ITEM_GRID_CONFIG_KEY = "configGridTributos";

        /// <summary>
        /// BuildRenderTree writes this CSS as raw markup. It sizes the DevExpress grid filter-menu
        /// funnel image to 1em square and paints it with currentColor through an inline SVG mask,
        /// so the icon follows the surrounding text colour instead of a fixed fill.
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
        /// Default layout JSON handed to RestoreLayout. It sets page size 12 and lists 17 columns
        /// in order. Only the first five have widths (66, 90, 166, 106 and 98), and Divisa and
        /// divisaLiq are marked not visible.
        /// </summary>
        private const string DEFAULT_GRID_LAYOUT =
            "{\r\n" +
            "  \"LayoutKey\": \"LayoutDocumentos\",\r\n" +
            "  \"Layout\": {\r\n" +
            "    \"PageSize\": 12,\r\n" +
            "    \"Columns\": [\r\n" +
            "      {\r\n" +
            "        \"Width\": \"66\",\r\n" +
            "        \"FieldName\": \"DocumentDTO\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"Width\": \"90\",\r\n" +
            "        \"FieldName\": \"Revisado\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"Width\": \"166\",\r\n" +
            "        \"FieldName\": \"Liquidacion\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"Width\": \"106\",\r\n" +
            "        \"FieldName\": \"FechaLiquidacion\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"Width\": \"98\",\r\n" +
            "        \"FieldName\": \"Empleado\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"Gasto\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"Categoria\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"Incidencias\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"FechaTicket\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"FechaTransaccion\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"Importe\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"Visible\": false,\r\n" +
            "        \"FieldName\": \"Divisa\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"Liquidado\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"Visible\": false,\r\n" +
            "        \"FieldName\": \"divisaLiq\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"Diferencia\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"Impacto\"\r\n" +
            "      },\r\n" +
            "      {\r\n" +
            "        \"FieldName\": \"id\"\r\n" +
            "      }\r\n" +
            "    ]\r\n" +
            "  }\r\n" +
            "}";

        bool isLoading;
        
        bool showOnlyIssues;
        bool? groupsExpanded;
        /// <summary>
        /// Starts false. The first render happens while OnInitializedAsync is still awaiting, so it
        /// shows the not-contracted notice until the user info sets the real permission.
        /// </summary>
        bool ACCES = false;
        int GridPageSize;

        # endregion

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
        /// <summary>
        /// Starts as an empty list, so DownloadIsDisabled is true until rows are loaded.
        /// </summary>
        private IEnumerable<ActividadesDTO> Items { get; set; } = new List<ActividadesDTO>();
        private IList<ActividadesDTO> selectedItems = new List<ActividadesDTO>();
        private ActividadesDTO CurrentDocument { get; set; }
        private IEnumerable<SociedadDTO> Clientes { get; set; }
        private IEnumerable<TipoDTO> Incidencias { get; set; }
        private IEnumerable<ItemLista> Meses { get; set; }
        private IEnumerable<DuplicadoDTO> Duplicados { get; set; } = new List<DuplicadoDTO>();
        /// <summary>
        /// Must be assigned before ColumnChooserButton_Click, SaveLayout or RestoreLayout run,
        /// since each of them dereferences it.
        /// </summary>
        private DevExpress.Blazor.IGrid Grid { get; set; }
        private GridLayout Layout { get; set; } = new GridLayout();
        private int[] Years { get; set; }

        /// <summary>
        /// True when queries are disallowed or no rows are loaded. For example, with AllowQuery
        /// true but Items empty, !Items.Any() makes it true. The null test comes before Any(), and
        /// || short-circuits, so Any() is never called on null.
        /// </summary>
        private bool DownloadIsDisabled =>
            QueryIsDisabled || Items == null || !Items.Any();

        /// <summary>
        /// Computed on each read, so it follows filter.AllowQuery as that changes, with no local
        /// copy to go stale.
        /// </summary>
        private bool QueryIsDisabled => !filter.AllowQuery;

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// The notice uses 5 and 6 and appears or disappears with ACCES.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "IAE")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            // Written on every render whatever the permission, ahead of the access check.
            builder.AddMarkupContent(4, FILTER_BUTTON_STYLE);

            if (!ACCES)
            {
                builder.OpenComponent<ServicioNoContratado>(5);
                builder.AddComponentParameter(6, "Title", "Servicio no contratado");
                builder.CloseComponent();
            }
        }

        #region blazor-dx-grid-toolbar
        /// <summary>
        /// Opens the DevExpress column chooser on the assigned Grid instance.
        /// </summary>
        private void ColumnChooserButton_Click() => Grid.ShowColumnChooser();
        #endregion

        #region Grid layout settings
        /// <summary>
        /// Being async void, this gives the caller no task to await, so the save finishes after the
        /// handler has returned.
        /// </summary>
        async void SaveLayout() =>
            await LayoutService.SaveLayout(ITEM_GRID_CONFIG_KEY, Grid);
        #endregion

        async void RestoreLayout()
        {
            // Passes the key SaveLayout uses, DEFAULT_GRID_LAYOUT, and StateHasChanged as a
            // delegate, so LayoutService can trigger a re-render after applying a layout.
            await LayoutService.RestoreLayout(ITEM_GRID_CONFIG_KEY, DEFAULT_GRID_LAYOUT, Grid, StateHasChanged);
        }

        #region On Initialized

        protected override async Task OnInitializedAsync()
        {
            var authState = await authenticationState;

            // User info is fetched and ACCES set before the authentication check, so the flag is
            // updated even when the user is then sent to Login.
            UserDTO usuario = await UserInfoService.GetUserInfoAsync();
            ACCES = usuario.Permisos.TRIBUTOS;

            // NavigateTo does not end this method. Unauthenticated users skip the data loading
            // only because of the else branch.
            if (!authState.User.Identity.IsAuthenticated)
                UriHelper.NavigateTo("Login", false);
            else
            {
                if (ACCES)
                {
                    try
                    {
                        // The filter is initialized and rendered first, so QueryIsDisabled
                        // reflects filter.AllowQuery while the lookup lists are still loading.
                        await filter.InitializeAsync();
                        StateHasChanged();

                        Clientes = await ClientService.GetClientesAsync();

                        Years = await DocumentService.GetYearsAsync();

                        Incidencias = await DocumentService.GetTiposIncidenciasAsync(LocalStorageService);

                        // Builds twelve items with Id 1 to 12, each named by the current culture.
                        // Under a Spanish culture, for example, Id 1 gets "enero".
                        Meses = Enumerable.Range(1, 12).Select(mes => new ItemLista { Id = mes, Nombre = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(mes) }).ToList();

                        StateHasChanged();
                    }
                    catch (HttpRequestException)
                    {
                        // Any HTTP failure in the loads above ends here. Lists assigned before the
                        // failing call keep their values.
                        UriHelper.NavigateTo("Logout", false);
                    }
                }
            }
        }

        #endregion
        private void OnRowSelect(ActividadesDTO row)
        {
            // Recreates the list if it was set to null, so the toggle below never dereferences
            // null.
            if (selectedItems == null)
                selectedItems = new List<ActividadesDTO>();

            // A row that Contains reports as present is removed, otherwise it is added. Clicking
            // the same row twice therefore leaves the selection as it was.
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
