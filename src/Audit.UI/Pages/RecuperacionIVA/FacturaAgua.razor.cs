/*
 * Shows water invoices for VAT recovery as a Blazor page whose markup is built by hand in
 * BuildRenderTree instead of a .razor template. On initialization it authorizes the user through
 * HelperService.ManageAuth. With access, it prepares the injected filter, loads the saved grid
 * layout and fetches clients, years, incident types and month names; without access, the page
 * shows only a not-contracted information panel. The Filters component calls GetFacturas to fill
 * Items and OnDownloadClick to export to Excel. The DevExpress grid shows Items with a checkbox
 * column backed by selectedItems and a view column that opens the invoice PDF in a dialog.
 */
using Audit.Model;
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Components;
using Audit.UI.Shared.Components.DxCustom;
using Audit.UI.Shared.Components.NoContratado;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Radzen;
using System.Globalization;
using System.Net.Http.Headers;

namespace Audit.UI.Pages.RecuperacionIVA
{
    /// <summary>
    /// The route together with ComponentBase makes this class a routable page; everything it
    /// displays comes from the BuildRenderTree override below.
    /// </summary>
    [Route("/recuperacion-iva/water-bills")]
    public class FacturaAgua : ComponentBase
    {
        /// <summary>
        /// Starts as an empty list so the grid and DownloadIsDisabled have data before the first
        /// query; GetFacturas replaces it as a whole rather than changing it in place.
        /// </summary>
        IEnumerable<FacturaAguaDTO> Items { get; set; } = new List<FacturaAguaDTO>();
        /// <summary>
        /// Rows ticked in the checkbox column, matched through List.Contains and therefore through
        /// FacturaAguaDTO's equality. When non-empty, the download exports only these rows;
        /// GetFacturas clears the list on every successful reload.
        /// </summary>
        IList<FacturaAguaDTO> selectedItems = new List<FacturaAguaDTO>();
        /// <summary>
        /// Cascaded authentication state, awaited once in OnInitializedAsync and passed to
        /// HelperService.ManageAuth.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        /// <summary>
        /// Storage key shared by LoadLayout, SaveLayout and RestoreLayout, so all three read and
        /// write the same saved grid configuration.
        /// </summary>
        private const string ITEM_GRID_CONFIG_KEY = "configGridAgua";
        [Inject]
        LayoutService LayoutService { get; set; }
        [Inject]
        AguaService AguaService { get; set; }
        [Inject]
        LanguageService LanguageService { get; set; }
        [Inject]
        UserInfoService UserInfoService { get; set; }
        [Inject]
        LocalStorageService LocalStorageService { get; set; }
        [Inject]
        ClientService ClientService { get; set; }
        private IEnumerable<SociedadDTO> Clientes { get; set; }
        [Inject]
        private DocumentService DocumentService { get; set; }
        private IEnumerable<TipoDTO> Incidencias { get; set; }
        [Inject]
        Filter filter { get; set; }
        [Inject]
        private DialogService DialogService { get; set; }
        IEnumerable<Model.DTOs.ItemLista> Meses { get; set; }
        [Inject]
        private IJSRuntime js { get; set; }
        DocumentDTO CurrentDocument { get; set; } = new DocumentDTO();
        IEnumerable<DuplicadoDTO> Duplicados { get; set; } = new List<DuplicadoDTO>();
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree, so it stays null until the
        /// grid has rendered at least once.
        /// </summary>
        IGrid Grid { get; set; }

        /// <summary>
        /// Defaults to false, so any render before authorization finishes shows the not-contracted
        /// panel instead of the grid.
        /// </summary>
        private bool Access;
        [Inject]
        ILoginService login { get; set; }
        /// <summary>
        /// Passed to Filters as IsLoading; true only while GetFacturas is waiting for the service.
        /// </summary>
        bool isLoading;
        bool isLoadingDuplicados;
        /// <summary>
        /// Passed to Filters as IsDownloading; the finally block in OnDownloadClick resets it even
        /// when the export throws.
        /// </summary>
        bool isDownloading;
        private int[] Years { get; set; }
        /// <summary>
        /// True when the filter forbids querying or no rows are loaded; for example, with
        /// AllowQuery true but an empty result, it is still true.
        /// </summary>
        private bool DownloadIsDisabled => QueryIsDisabled || Items == null || !Items.Any();
        [Inject]
        HttpClient client { get; set; }
        private bool QueryIsDisabled => !filter.AllowQuery;
        /// <summary>
        /// Sent to AguaService.GetFacturas as its second argument; it starts as false and is not
        /// changed in the code shown.
        /// </summary>
        private bool showOnlyIssues;
        /// <summary>
        /// Wired to the DxBarTools ColumnChooser callback; it relies on Grid having already been
        /// captured.
        /// </summary>
        private void ColumnChooserButton_Click()
        {
            Grid.ShowColumnChooser();
        }
        /// <summary>
        /// Tri-state override for group rows: GetFacturas sets false during a load to collapse
        /// groups, then null so the grid decides expansion again.
        /// </summary>
        bool? groupsExpanded;
        /// <summary>
        /// Copies the current groupsExpanded value into each group row as it renders.
        /// </summary>
        void OnGroupRowRender(GroupRowRenderEventArgs args)
        {
            args.Expanded = groupsExpanded;
        }
        /// <summary>
        /// A DocumentDTO row can expand only when Helper.esAudit or Helper.esDuplicado returns true
        /// for it.
        /// </summary>
        void RowRender(RowRenderEventArgs<DocumentDTO> args)
        {
            args.Expandable = Helper.esAudit(args.Data) || Helper.esDuplicado(args.Data);
        }
        GridLayout Layout { get; set; } = new GridLayout();
        [Inject]
        NavigationManager UriHelper { get; set; }
        protected override async Task OnInitializedAsync()
        {
            var authState = await authenticationState;
            // ManageAuth gets a selector for the AGUA permission; its boolean result decides
            // everything the page loads and renders.
            var access = await HelperService.ManageAuth(authState, p => p.AGUA, UriHelper, UserInfoService);
            Access = access;

            if (Access)
            {
                // The filter is initialized before the first requested render so Filters receives
                // a ready filter object.
                await filter.InitializeAsync();
                // Asks for a render while Access is true, so the DxGrid gets created and captured
                // into Grid before LoadLayout uses it.
                StateHasChanged();
                LayoutService.LoadLayout(ITEM_GRID_CONFIG_KEY, Grid);
                Clientes = await ClientService.GetClientesAsync();
                Years = await DocumentService.GetYearsAsync();
                Incidencias = await DocumentService.GetTiposIncidenciasAsync(LocalStorageService);
                // Builds twelve items with Id 1 to 12 named by the current culture; under en-US,
                // Id 1 is named January and Id 12 December.
                Meses = Enumerable.Range(1, 12).Select(mes => new Model.DTOs.ItemLista() { Id = mes, Nombre = DateTimeFormatInfo.CurrentInfo.GetMonthName(mes) }).ToList();
                StateHasChanged();
            }
        }
        /// <summary>
        /// Called by Filters through GetDataAsync; it reloads Items from AguaService using the
        /// current filter and the showOnlyIssues flag.
        /// </summary>
        async Task GetFacturas()
        {
            isLoading = true;
            // Collapses group rows while the data is being replaced; the finally block hands
            // expansion back to the grid with null.
            groupsExpanded = false;
            try
            {
                Items = await AguaService.GetFacturas(filter, showOnlyIssues);
                // Earlier selections belong to the previous result set, so they are dropped once
                // the new rows arrive.
                selectedItems.Clear();
                // Equals the number of loaded rows, so 250 rows give 250; the grid itself is given
                // a fixed PageSize of 13.
                GridPageSize = Items.Count();
            }
            catch (HttpRequestException)
            {
                UriHelper.NavigateTo("Logout");
            }
            finally
            {
                // Runs on success and on failure, so the loading indicator never stays on.
                isLoading = false;
                groupsExpanded = null;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Builds an Excel file from the selected rows, or from all Items when nothing is selected,
        /// and hands it to the browser.
        /// </summary>
        async Task OnDownloadClick()
        {
            isDownloading = true;
            try
            {
                // The timestamp uses local time in ddMMyyyyHHmmss form, which is always 14 digits
                // between Water_ and .xlsx.
                var str = $"Water_{DateTime.Now.ToString("ddMMyyyyHHmmss")}.xlsx";
                // An empty or null selection falls back to every loaded row.
                var document = selectedItems != null && selectedItems.Any() ? selectedItems : Items;
                var bytes = ExcelHelper.CreateGeneric<FacturaAguaDTO>.Create(document, false);
                // The JavaScript function saveAsFile receives the file name and the workbook as
                // Base64 text; errors from it propagate after the finally block.
                await js.InvokeAsync<object>("saveAsFile", str, Convert.ToBase64String(bytes));
            }
            finally
            {
                isDownloading = false;
                StateHasChanged();
            }
        }
        int GridPageSize;
        /// <summary>
        /// Opens the Pdf component in a resizable, draggable 1024 by 768 dialog titled with the
        /// localized document label and the id, passed as its DocumentId parameter.
        /// </summary>
        async Task OpenDocument(int idTicket)
        {
            await DialogService.OpenAsync<Pdf>($"{LanguageService.DOCUMENTO} {idTicket}",
                       new Dictionary<string, object>() { { "DocumentId", idTicket } },
                       new DialogOptions() { Width = "1024px", Height = "768px", Resizable = true, Draggable = true });
        }

        /// <summary>
        /// Toggles membership: a row that is already selected is removed, and any other row is
        /// added. The null guard recreates the list if it was ever cleared to null.
        /// </summary>
        private void OnRowSelect(FacturaAguaDTO row)
        {
            if (selectedItems == null)
                selectedItems = new List<FacturaAguaDTO>();

            if (selectedItems.Contains(row))
                selectedItems.Remove(row);
            else
                selectedItems.Add(row);
        }
        /// <summary>
        /// Saves the grid's current layout under ITEM_GRID_CONFIG_KEY through LayoutService.
        /// </summary>
        private async void SaveLayout() => await LayoutService.SaveLayout(ITEM_GRID_CONFIG_KEY, Grid);

        /// <summary>
        /// Passes LayoutService a default layout in JSON: PageSize 13 and the columns in the same
        /// FieldName order BuildColumns uses. StateHasChanged is passed as the callback for
        /// re-rendering afterwards.
        /// </summary>
        private async void RestoreLayout() => await LayoutService.RestoreLayout(ITEM_GRID_CONFIG_KEY, @"{
  ""LayoutKey"": ""LayoutDocumentos"",
  ""Layout"": {
    ""PageSize"": 13,
    ""Columns"": [
      {
        ""Width"": ""75"",
        ""FieldName"": ""FacturaAguaDTO""
      },
      {
        ""Width"": ""92"",
        ""FieldName"": ""Sociedad""
      },
      {
        ""Width"": ""100"",
        ""FieldName"": ""Contrato""
      },
      {
        ""FieldName"": ""Suministro""
      },
      {
        ""FieldName"": ""Referencia""
      },
      {
        ""Width"": ""84"",
        ""FieldName"": ""Fecha""
      },
      {
        ""Width"": ""84"",
        ""FieldName"": ""CIF""
      },
      {
        ""FieldName"": ""Proveedor""
      },
      {
        ""Width"": ""75"",
        ""FieldName"": ""Base""
      },
      {
        ""Width"": ""66"",
        ""FieldName"": ""IVA""
      },
      {
        ""Width"": ""78"",
        ""FieldName"": ""Total""
      },
      {
        ""Width"": ""116"",
        ""FieldName"": ""FechaFra60""
      },
      {
        ""Width"": ""88"",
        ""FieldName"": ""codTienda""
      },
      {
        ""Width"": ""66"",
        ""FieldName"": ""MetrosCubicos""
      },
      {
        ""Width"": ""94px"",
        ""FieldName"": ""FechaInicioPeriodo""
      },
      {
        ""Width"": ""94px"",
        ""FieldName"": ""FechaFinPeriodo""
      },
      {
        ""Width"": ""68px"",
        ""FieldName"": ""Id""
      }
    ]
  }
}", Grid, StateHasChanged);

        /// <summary>
        /// CSS emitted on every render, even without access, that replaces the grid's filter-menu
        /// funnel image with an inline SVG used as a mask painted in currentColor.
        /// </summary>
        private const string FilterIconStyle = @"<style>
    .dxbl-grid-filter-menu-funnel-btn > .dxbl-image {
        display: inline-block;
        width: 1em;
        height: 1em;
        --svg: url(""data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 12 12'%3E%3Cpath fill='%23000' d='M1 2.5a.5.5 0 0 1 .5-.5h9a.5.5 0 0 1 0 1h-9a.5.5 0 0 1-.5-.5m2 3a.5.5 0 0 1 .5-.5h5a.5.5 0 0 1 0 1h-5a.5.5 0 0 1-.5-.5M5 8a.5.5 0 0 0 0 1h2a.5.5 0 0 0 0-1z'/%3E%3C/svg%3E"");
        background-color: currentColor;
        -webkit-mask-image: var(--svg);
        mask-image: var(--svg);
        -webkit-mask-repeat: no-repeat;
        mask-repeat: no-repeat;
        -webkit-mask-size: 100% 100%;
        mask-size: 100% 100%;
    }
</style>";

        /// <summary>
        /// Hides any button inside the second header cell of a table row; it is injected through
        /// the selection column's header template.
        /// </summary>
        private const string SelectHeaderStyle = @"<style>
                        tr > th:nth-child(2) button {
                            display: none !important;
                        }
                    </style>";

        /// <summary>
        /// Header icon markup for the selection column, centered with Bootstrap flex classes.
        /// </summary>
        private const string SelectHeaderIcon = "<div class=\"d-flex justify-content-center\"><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"2em\" height=\"2em\" viewBox=\"0 0 24 24\"><path fill=\"currentColor\" d=\"m12 15.577l-3.538-3.539l.707-.719L11.5 13.65V5h1v8.65l2.33-2.33l.708.718zM6.615 19q-.69 0-1.152-.462Q5 18.075 5 17.385v-2.423h1v2.423q0 .23.192.423q.193.192.423.192h10.77q.23 0 .423-.192q.192-.193.192-.423v-2.423h1v2.423q0 .690-.462 1.152q-.463.463-1.153.463z\"></path></svg></div>";

        /// <summary>
        /// Inner SVG content only; BuildColumns wraps it in an svg element with a 0 0 512 512
        /// viewBox.
        /// </summary>
        private const string EyeIcon = "<circle cx=\"256\" cy=\"256\" r=\"64\" fill=\"currentColor\"></circle><path fill=\"currentColor\" d=\"M394.82 141.18C351.1 111.2 304.310 96 255.76 96c-43.69 0-86.28 13-126.59 38.48C88.52 160.23 48.67 207 16 256c26.42 44 62.56 89.24 100.2 115.18C159.38 400.92 206.33 416 255.76 416c49 0 95.85-15.07 139.3-44.79C433.31 345 469.71 299.82 496 256c-26.38-43.43-62.9-88.56-101.18-114.82M256 352a96 96 0 1 1 96-96a96.11 96.11 0 0 1-96 96\"></path>";

        /// <summary>
        /// Sequence numbers are fixed literals at each call site, which lets Blazor's diff match
        /// frames between renders. The title and style are written first so both branches below
        /// include them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, LanguageService.FACTURA_AGUA)));
            builder.CloseComponent();
            builder.AddMarkupContent(2, FilterIconStyle);

            // Without access, the method stops after the not-contracted panel, so the filters,
            // toolbar and grid are never created and Grid stays null.
            if (!Access)
            {
                BuildServicioNoContratado(builder, 3);
                return;
            }

            // Filters gets the shared filter, the client list and two callbacks: GetDataAsync
            // triggers GetFacturas and DownloadReport triggers OnDownloadClick.
            builder.OpenComponent<Filters<FacturaAguaDTO>>(4);
            builder.AddAttribute(5, "Filter", filter);
            builder.AddAttribute(6, "Clientes", Clientes);
            builder.AddAttribute(7, "MinDate", new DateTime(2008, 1, 1));
            builder.AddAttribute(8, "IsLoading", isLoading);
            builder.AddAttribute(9, "ShowEmpleado", false);
            builder.AddAttribute(10, "GetDataAsync", EventCallback.Factory.Create(this, GetFacturas));
            builder.AddAttribute(11, "DataSource", Items);
            builder.AddAttribute(12, "IsDownloading", isDownloading);
            builder.AddAttribute(13, "DownloadReport", EventCallback.Factory.Create(this, OnDownloadClick));
            builder.CloseComponent();

            builder.OpenComponent<DxBarTools>(14);
            builder.AddAttribute(15, "SaveLayout", EventCallback.Factory.Create(this, SaveLayout));
            builder.AddAttribute(16, "RestoreLayout", EventCallback.Factory.Create(this, RestoreLayout));
            builder.AddAttribute(17, "ColumnChooser", EventCallback.Factory.Create(this, ColumnChooserButton_Click));
            builder.CloseComponent();

            // Grid bound to Items; the columns come from BuildColumns and the instance is captured
            // into Grid below.
            builder.OpenComponent<DxGrid>(18);
            builder.AddAttribute(19, "Data", Items);
            builder.AddAttribute(20, "ShowGroupPanel", false);
            builder.AddAttribute(21, "AutoExpandAllGroupRows", true);
            builder.AddAttribute(22, "KeyboardNavigationEnabled", true);
            builder.AddAttribute(23, "PageSize", 13);
            builder.AddAttribute(24, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
            builder.AddAttribute(25, "FilterMenuButtonDisplayMode", GridFilterMenuButtonDisplayMode.Always);
            // Element customization is delegated to the static
            // HelperService.Grid_CustomizeElement.
            builder.AddAttribute(26, "CustomizeElement", (Action<GridCustomizeElementEventArgs>)HelperService.Grid_CustomizeElement);
            builder.AddAttribute(27, "style", "max-height: 80vh;min-height: 80vh; margin-top: 0.5rem;");
            builder.AddAttribute(28, "Columns", (RenderFragment)BuildColumns);
            builder.AddComponentReferenceCapture(29, value => Grid = (DxGrid)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a one-item DxGridLayout, the checkbox column, fifteen data columns through
        /// AddDataColumn and a final view column, in the order the RestoreLayout JSON lists them.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            // The single layout item sits at row 0, column 0, and spans three columns.
            builder.OpenComponent<DxGridLayout>(0);
            builder.AddAttribute(1, "Items", (RenderFragment)(items =>
            {
                items.OpenComponent<DxGridLayoutItem>(0);
                items.AddAttribute(1, "Row", 0);
                items.AddAttribute(2, "Column", 0);
                items.AddAttribute(3, "ColumnSpan", 3);
                items.AddAttribute(4, "CssClass", "gridlayout-item");
                items.CloseComponent();
            }));
            builder.CloseComponent();

            // Selection column: its FieldName matches the first entry of the RestoreLayout JSON,
            // and its cells show a checkbox instead of a value.
            builder.OpenComponent<DxGridDataColumn>(2);
            builder.AddAttribute(3, "FieldName", "FacturaAguaDTO");
            builder.AddAttribute(4, "Width", "75");
            builder.AddAttribute(5, "HeaderCaptionTemplate", (RenderFragment<GridColumnHeaderCaptionTemplateContext>)(context => header =>
            {
                header.AddMarkupContent(0, SelectHeaderStyle);
                header.AddMarkupContent(1, SelectHeaderIcon);
            }));
            builder.AddAttribute(6, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
            {
                if (cellContext.DataItem is FacturaAguaDTO value)
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "d-flex justify-content-center");
                    cell.OpenComponent<Radzen.Blazor.RadzenCheckBox<bool>>(2);
                    cell.AddAttribute(3, "TriState", false);
                    // The checked state is recomputed from selectedItems on each render, so
                    // clearing the list in GetFacturas unticks every box.
                    cell.AddAttribute(4, "Value", selectedItems != null && selectedItems.Contains(value));
                    // The new bool from the checkbox is ignored; OnRowSelect toggles membership,
                    // so the list stays in step with the box.
                    cell.AddAttribute(5, "Change", EventCallback.Factory.Create<bool>(this, args => OnRowSelect(value)));
                    cell.CloseComponent();
                    cell.CloseElement();
                }
            }));
            builder.CloseComponent();

            // Each call gets its own outer sequence number from 7 to 21; AddDataColumn wraps its
            // frames in a region so the inner numbers can restart at 0.
            AddDataColumn(builder, 7, "Sociedad", LanguageService.SOCIEDAD, width: "92");
            AddDataColumn(builder, 8, "Contrato", LanguageService.CONTRATO, width: "100", displayFormat: "{0}");
            AddDataColumn(builder, 9, "Suministro", LanguageService.SUMINISTRO, minWidth: 145);
            AddDataColumn(builder, 10, "Referencia", LanguageService.REFERENCIA, minWidth: 115);
            AddDataColumn(builder, 11, "Fecha", LanguageService.FECHA, width: "87", displayFormat: "dd/MM/yyyy", dateRangeFilter: true);
            AddDataColumn(builder, 12, "CIF", LanguageService.CIF, width: "84");
            AddDataColumn(builder, 13, "Proveedor", LanguageService.PROVEEDOR, minWidth: 138);
            AddDataColumn(builder, 14, "Base", LanguageService.BASE, width: "76");
            AddDataColumn(builder, 15, "IVA", LanguageService.IVA, width: "70");
            AddDataColumn(builder, 16, "Total", LanguageService.TOTAL, width: "78");
            AddDataColumn(builder, 17, "FechaFra60", LanguageService.FECHAFRA60, width: "116", displayFormat: "dd/MM/yyyy", dateRangeFilter: true);
            AddDataColumn(builder, 18, "codTienda", LanguageService.COD_TIENDA, width: "112");
            // The caption is a literal unit label rather than a localized string.
            AddDataColumn(builder, 19, "MetrosCubicos", "m³", width: "72");
            AddDataColumn(builder, 20, "FechaInicioPeriodo", LanguageService.INICIO_PERIODO, width: "82", displayFormat: "dd/MM/yyyy", dateRangeFilter: true);
            AddDataColumn(builder, 21, "FechaFinPeriodo", LanguageService.FIN_PERIODO, width: "82", displayFormat: "dd/MM/yyyy", dateRangeFilter: true);

            // View column: bound to Id but showing an eye icon that opens the invoice PDF.
            builder.OpenComponent<DxGridDataColumn>(22);
            builder.AddAttribute(23, "FieldName", "Id");
            builder.AddAttribute(24, "Caption", LanguageService.VER);
            builder.AddAttribute(25, "Width", "62");
            builder.AddAttribute(26, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
            {
                if (cellContext.DataItem is FacturaAguaDTO document)
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "d-flex justify-content-center");
                    cell.OpenElement(2, "svg");
                    cell.AddAttribute(3, "style", "cursor: pointer");
                    // Stops the click from bubbling up to the grid row, so opening the PDF does
                    // not also trigger the row's own click handling.
                    cell.AddEventStopPropagationAttribute(4, "onclick", true);
                    cell.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocument(document.Id)));
                    cell.AddAttribute(6, "xmlns", "http://www.w3.org/2000/svg");
                    cell.AddAttribute(7, "width", "1.5em");
                    cell.AddAttribute(8, "height", "1.5em");
                    cell.AddAttribute(9, "viewBox", "0 0 512 512");
                    cell.AddMarkupContent(10, EyeIcon);
                    cell.CloseElement();
                    cell.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one DxGridDataColumn, setting each optional attribute only when it is supplied. For
        /// example, Fecha gets width 87, the dd/MM/yyyy format and the FilterDataRange filter menu,
        /// while Suministro gets only MinWidth 145.
        /// </summary>
        private void AddDataColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string width = null, int? minWidth = null, string displayFormat = null, bool dateRangeFilter = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddAttribute(1, "FieldName", fieldName);
            builder.AddAttribute(2, "Caption", caption);
            if (width != null)
                builder.AddAttribute(3, "Width", width);
            if (minWidth.HasValue)
                builder.AddAttribute(4, "MinWidth", minWidth.Value);
            if (displayFormat != null)
                builder.AddAttribute(5, "DisplayFormat", displayFormat);
            // Date columns swap the default filter menu for FilterDataRange and pass it the grid's
            // filter context.
            if (dateRangeFilter)
                builder.AddAttribute(6, "FilterMenuTemplate", (RenderFragment<GridDataColumnFilterMenuTemplateContext>)(context => filterMenu =>
                {
                    filterMenu.OpenComponent<FilterDataRange>(0);
                    filterMenu.AddAttribute(1, "FilterContext", context);
                    filterMenu.CloseComponent();
                }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Fills the ServicioNoContratado component with localized texts and images; it is rendered
        /// only when Access is false.
        /// </summary>
        private void BuildServicioNoContratado(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ServicioNoContratado>(0);
            builder.AddAttribute(1, "Title", LanguageService.SERVICIO_NO_CONTRATADO);
            builder.AddAttribute(2, "HeaderMessage", LanguageService.AGUA_NO_CONTRATADO_HEADER_TEXT);
            // Three cards, each giving a webp image with a jpg fallback, localized overlay text
            // and a body text.
            builder.AddAttribute(3, "Cards", new List<CardItem>()
            {
                new CardItem() { ImageUrl = "images/trading.webp", FallbackImageUrl = "images/trading.jpg", OverlayText = LanguageService.CENTRALIZA_LA_GESTION, CardText = LanguageService.AGUA_NO_CONTRATADO_TEXT1 },
                new CardItem() { ImageUrl = "images/integridad.webp", FallbackImageUrl = "images/integridad.jpg", OverlayText = LanguageService.SOPORTE_DOCUMENTAL, CardText = LanguageService.AGUA_NO_CONTRATADO_TEXT2 },
                new CardItem() { ImageUrl = "images/amabilidad.webp", FallbackImageUrl = "images/amabilidad.jpg", OverlayText = LanguageService.GESTION_PROBLEMAS, CardText = LanguageService.AGUA_NO_CONTRATADO_TEXT3 }
            });
            builder.AddAttribute(4, "SectionCol2ImageUrl", "images/teclado-white.webp");
            builder.AddAttribute(5, "SectionCol2FallbackImageUrl", "images/teclado-white.jpg");
            builder.AddAttribute(6, "SectionCol2OverlayText", LanguageService.PLATAFORMA_GESTION);
            builder.AddAttribute(7, "SectionCol2Text", LanguageService.AGUA_NO_CONTRATADO_TEXT4);
            builder.AddAttribute(8, "SectionCol2BottomImageUrl", "images/Ordenador_no_contratado.webp");
            builder.AddAttribute(9, "SectionCol2BottomFallbackImageUrl", "images/Ordenador_no_contratado.png");
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
