/*
 * Renders, through a hand-built render tree, an access-gated page that lists international
 * VAT-recovery invoices in a DevExpress grid, with a filter panel, a layout toolbar, per-row
 * checkboxes, totals, and a detail row listing each invoice's tickets in a Radzen grid.
 * OnInitializedAsync checks the RECUPERACION_IVA permission into Access, prepares the shared
 * filter, applies any grid layout saved in local storage and loads clients and incident types. The
 * Filters component calls GetDocuments, which fills Items only after
 * DocumentService.FetchCountData agrees. Expanding an invoice makes the detail template call
 * MainRowExpand, which fills the shared detalleFactura list that the nested grid shows. SaveLayout
 * and RestoreLayout share one local-storage key with OnInitializedAsync and act on the Grid
 * reference captured during rendering.
 */
using Audit.Model;
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Components;
using Audit.UI.Shared.Components.DxCustom;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using System.Text.Json;

namespace Audit.UI.Pages.RecuperacionIVA.GastosViaje
{
    /// <summary>
    /// Served at this route. All markup comes from BuildRenderTree rather than a Razor template.
    /// </summary>
    [Route("/recuperacion-iva/internacional")]
    public class Internacional : ComponentBase
    {
        /// <summary>
        /// Local-storage key that SaveLayout and RestoreLayout write and OnInitializedAsync reads.
        /// All three must use the same key, or a saved layout is never found again.
        /// </summary>
        private const string ITEM_GRID_CONFIG_KEY = "configGridDocsInter";

        // Inyección de dependencias
        [Inject] private LanguageService LanguageService { get; set; } = default!;
        [Inject] private Services.RecuperacionIVAService RecuperacionIVAService { get; set; } = default!;
        [Inject] private UserInfoService UserInfoService { get; set; } = default!;
        [Inject] LocalStorageService LocalStorageService { get; set; } = default!;
        [Inject] ClientService ClientService { get; set; } = default!;
        [Inject] DocumentService DocumentService { get; set; } = default!;
        /// <summary>
        /// Shared with the Filters component, which edits it. GetDocuments passes this same
        /// instance to both the count check and the data query, and QueryIsDisabled reads its
        /// AllowQuery flag.
        /// </summary>
        [Inject] private Filter filter { get; set; } = default!;
        [Inject] private DialogService DialogService { get; set; } = default!;
        [Inject] private IJSRuntime js { get; set; } = default!;
        [Inject] private ILoginService login { get; set; } = default!;
        [Inject] private NavigationManager UriHelper { get; set; } = default!;
        /// <summary>
        /// Used by RevisadoChanged with a relative URL, which resolves against this client's base
        /// address.
        /// </summary>
        [Inject] private HttpClient client { get; set; }
        /// <summary>
        /// Awaited with the null-forgiving operator in OnInitializedAsync, so the page must sit
        /// under a provider that cascades the authentication state.
        /// </summary>
        [CascadingParameter] private Task<AuthenticationState>? authenticationState { get; set; }

        // Variables de estado
        private DocumentDTO CurrentDocument { get; set; } = new();
        /// <summary>
        /// Rows bound to the main grid. Only GetDocuments replaces them, and only after the count
        /// check passes. The list starts empty, so the grid renders with no rows before the first
        /// query.
        /// </summary>
        private IEnumerable<RecupIvaDTO> Items { get; set; } = new List<RecupIvaDTO>();
        private IEnumerable<DuplicadoDTO> Duplicados { get; set; } = new List<DuplicadoDTO>();
        /// <summary>
        /// Invoice whose detail row was rendered last. The detail template compares against it by
        /// reference, so ticket data is fetched only when a different invoice is expanded, not on
        /// every re-render.
        /// </summary>
        private RecupIvaDTO? CurrentFactura = new RecupIvaDTO();
        /// <summary>
        /// Ticket rows for CurrentFactura, filled by MainRowExpand and bound as Data of the nested
        /// Radzen grid. Because a single field serves every detail row, the grid's
        /// AutoCollapseDetailRow setting keeps only one detail row open at a time.
        /// </summary>
        private IEnumerable<RecupIvaDTO>? detalleFactura;
        /// <summary>
        /// Rows ticked in the selection column and toggled by OnRowSelect. Membership uses
        /// List.Contains, so it depends on RecupIvaDTO equality, which is reference equality unless
        /// the type overrides Equals.
        /// </summary>
        private IList<RecupIvaDTO> selectedItems = new List<RecupIvaDTO>();

        // Parámetros
        private IEnumerable<SociedadDTO>? Clientes { get; set; }
        private IEnumerable<TipoDTO>? Incidencias { get; set; }
        IGrid Grid { get; set; }

        // UI State
        private bool isLoading = false;
        /// <summary>
        /// Passed to Filters as IsLoading while GetDocuments runs.
        /// </summary>
        private bool isLoadingDuplicados = false;
        private bool isDownloading = false;
        /// <summary>
        /// Passed as the issues-only flag to both FetchCountData and GetDocumentsAsync. Nothing in
        /// this class changes it from true.
        /// </summary>
        private bool showOnlyIssues = true;
        /// <summary>
        /// Tri-state value copied into each group row by OnGroupRowRender. GetDocuments sets it to
        /// false while loading and back to null afterwards.
        /// </summary>
        private bool? groupsExpanded = null;
        /// <summary>
        /// Stays false until OnInitializedAsync confirms the permission. While it is false,
        /// BuildRenderTree shows only RecupIvaNoContratado.
        /// </summary>
        private bool Access = false;
        /// <summary>
        /// Set to the number of rows returned by the last successful query.
        /// </summary>
        private int GridPageSize = 0;

        /// <summary>
        /// Layout last loaded, saved or restored. It starts as an empty instance, so it is non-null
        /// even when nothing has been stored.
        /// </summary>
        private GridLayout? Layout { get; set; } = new();

        /// <summary>
        /// True when querying is not allowed, or when there are no rows to export.
        /// </summary>
        bool DownloadIsDisabled => QueryIsDisabled || Items == null || !Items.Any();
        bool QueryIsDisabled => !filter.AllowQuery;

        /// <summary>
        /// The first integer argument of each builder call is a fixed sequence number that Blazor
        /// uses to diff renders. Each call site keeps its own constant number, so any added call
        /// needs a number not already used in this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, LanguageService.RECUPERACION_IVA);
                title.AddContent(3, " - ");
                title.AddContent(4, LanguageService.INTERNACIONAL);
            }));
            builder.CloseComponent();

            // Page-wide style that forces a minimum height on DevExpress grid tables. It also
            // draws the filter-menu button image as an inline SVG mask filled with the current
            // text colour.
            builder.AddMarkupContent(6, @"<style>
    .dxbl-grid-table {
        min-height: 681px !important;
    }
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
</style>");

            // The page title and style are emitted first, so they render even without access.
            // While OnInitializedAsync is still awaiting the permission check, Access is false and
            // this branch is what the first render shows.
            if (!Access)
            {
                builder.OpenComponent<RecupIvaNoContratado>(196);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(7, "div");

            // Filtros
            builder.OpenComponent<Filters<DocumentDTO>>(8);
            // Filters edits the shared filter and calls GetDocuments through GetDataAsync when the
            // user queries. MinDate limits the earliest selectable date.
            builder.AddComponentParameter(9, "Filter", filter);
            builder.AddComponentParameter(10, "Clientes", Clientes);
            builder.AddComponentParameter(11, "IsLoading", isLoading);
            builder.AddComponentParameter(12, "ShowEmpleado", true);
            builder.AddComponentParameter(13, "MinDate", new DateTime(2008, 1, 1));
            builder.AddComponentParameter(14, "GetDataAsync", EventCallback.Factory.Create(this, GetDocuments));
            builder.CloseComponent();

            // Barra de herramientas
            builder.OpenComponent<DxBarTools>(16);
            // Toolbar callbacks all act on the Grid reference, which is captured only at the end
            // of the grid's own render.
            builder.AddComponentParameter(17, "SaveLayout", EventCallback.Factory.Create(this, SaveLayout));
            builder.AddComponentParameter(18, "RestoreLayout", EventCallback.Factory.Create(this, RestoreLayout));
            builder.AddComponentParameter(19, "ColumnChooser", EventCallback.Factory.Create(this, ColumnChooserButton_Click));
            builder.CloseComponent();

            // Grid principal de facturas
            builder.OpenComponent<DxGrid>(21);
            // Main invoice grid. AutoCollapseDetailRow keeps at most one detail row open, which
            // matches the single shared detalleFactura list. PageSize is fixed at 12 here and also
            // in RestoreLayout's default.
            builder.AddComponentParameter(22, "Data", Items);
            builder.AddComponentParameter(23, "ShowGroupPanel", false);
            builder.AddComponentParameter(24, "AutoExpandAllGroupRows", true);
            builder.AddComponentParameter(25, "KeyboardNavigationEnabled", true);
            builder.AddComponentParameter(26, "PageSize", 12);
            builder.AddComponentParameter(27, "AutoCollapseDetailRow", true);
            builder.AddComponentParameter(28, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
            builder.AddComponentParameter(29, "FilterMenuButtonDisplayMode", GridFilterMenuButtonDisplayMode.Always);
            // Element styling and summary text formatting are delegated to HelperService.
            builder.AddComponentParameter(30, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(HelperService.Grid_CustomizeElement));
            builder.AddComponentParameter(31, "CustomizeSummaryDisplayText", new Action<GridCustomizeSummaryDisplayTextEventArgs>(HelperService.OnSummaryDisplayText));
            builder.AddAttribute(32, "style", "max-height: 80vh;min-height: 80vh; margin-top: 0.5rem;");
            builder.AddAttribute(33, "Columns", (RenderFragment)(columns =>
            {
                // Columna de selección
                columns.OpenComponent<DxGridDataColumn>(34);
                // Selection column. Its header injects a style that hides the buttons of the first
                // header cell and shows an icon in their place. Each cell renders a checkbox whose
                // value is recomputed from selectedItems on every render.
                columns.AddComponentParameter(35, "FieldName", "RecupIvaDTO");
                columns.AddComponentParameter(36, "Width", "66");
                columns.AddAttribute(37, "HeaderCaptionTemplate", (RenderFragment<GridColumnHeaderCaptionTemplateContext>)(context => header =>
                {
                    header.AddMarkupContent(38, @"<style>
                            tr > th:first-child button {
                                display: none !important;
                            }
                        </style>");
                    header.AddMarkupContent(39, "<div class=\"d-flex justify-content-center\"><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"2em\" height=\"2em\" viewBox=\"0 0 24 24\"><path fill=\"currentColor\" d=\"m12 15.577l-3.538-3.539l.707-.719L11.5 13.65V5h1v8.65l2.33-2.33l.708.718zM6.615 19q-.69 0-1.152-.462Q5 18.075 5 17.385v-2.423h1v2.423q0 .23.192.423q.193.192.423.192h10.77q.23 0 .423-.192q.192-.193.192-.423v-2.423h1v2.423q0 .690-.462 1.152q-.463.463-1.153.463z\"></path></svg></div>");
                }));
                columns.AddAttribute(40, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
                {
                    if (cellContext.DataItem is RecupIvaDTO value)
                    {
                        cell.OpenElement(41, "div");
                        cell.AddAttribute(42, "class", "d-flex justify-content-center");
                        cell.OpenComponent<RadzenCheckBox<bool>>(43);
                        cell.AddComponentParameter(44, "TriState", false);
                        cell.AddComponentParameter(45, "Value", selectedItems != null && selectedItems.Contains(value));
                        // The new checkbox value is ignored and OnRowSelect simply toggles
                        // membership. The checkbox stays in step because the next render reads
                        // Value back from selectedItems.
                        cell.AddComponentParameter(46, "Change", EventCallback.Factory.Create<bool>(this, (bool args) => OnRowSelect(value)));
                        cell.CloseComponent();
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(48);
                columns.AddComponentParameter(49, "FieldName", "IdFactura");
                columns.AddComponentParameter(50, "Caption", LanguageService.ID_FACTURA);
                columns.AddComponentParameter(51, "Width", "108");
                // Shows IdFactura as a plain value, with no grouping separators or decimals.
                columns.AddComponentParameter(52, "DisplayFormat", "{0}");
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(54);
                columns.AddComponentParameter(55, "FieldName", "Proveedor");
                columns.AddComponentParameter(56, "Caption", LanguageService.PROVEEDOR);
                columns.AddComponentParameter(57, "MinWidth", 136);
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(59);
                columns.AddComponentParameter(60, "FieldName", "TipoProveedor");
                columns.AddComponentParameter(61, "Caption", LanguageService.TIPO_PROVEEDOR);
                columns.AddComponentParameter(62, "Width", "220");
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(64);
                columns.AddComponentParameter(65, "FieldName", "PaisProveedor");
                columns.AddComponentParameter(66, "Caption", LanguageService.PAIS_PROVEEDOR);
                columns.AddComponentParameter(67, "Width", "138");
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(69);
                columns.AddComponentParameter(70, "FieldName", "Referencia");
                columns.AddComponentParameter(71, "Caption", LanguageService.FACTURA_NUMERO);
                columns.AddComponentParameter(72, "Width", "166");
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(74);
                columns.AddComponentParameter(75, "FieldName", "FacturaFecha");
                columns.AddComponentParameter(76, "Caption", LanguageService.FACTURA_FECHA);
                columns.AddComponentParameter(77, "DisplayFormat", "dd/MM/yyyy");
                columns.AddComponentParameter(78, "Width", "115");
                // Dates are filtered through the custom FilterDataRange menu. CuotaIVA and Importe
                // use FilterIntRange instead.
                columns.AddAttribute(79, "FilterMenuTemplate", (RenderFragment<GridDataColumnFilterMenuTemplateContext>)(context => menu =>
                {
                    menu.OpenComponent<FilterDataRange>(80);
                    menu.AddComponentParameter(81, "FilterContext", context);
                    menu.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(83);
                columns.AddComponentParameter(84, "FieldName", "CuotaIVA");
                columns.AddComponentParameter(85, "Caption", LanguageService.CUOTA_IVA);
                columns.AddComponentParameter(86, "Width", "160");
                // Two decimals with group separators followed by a literal space. For example,
                // 1234.5 shows as "1,234.50 " under an English culture, and the separators follow
                // the current culture.
                columns.AddComponentParameter(87, "DisplayFormat", "{0:#,0.00 }");
                columns.AddAttribute(88, "FilterMenuTemplate", (RenderFragment<GridDataColumnFilterMenuTemplateContext>)(context => menu =>
                {
                    menu.OpenComponent<FilterIntRange>(89);
                    menu.AddComponentParameter(90, "FilterContext", context);
                    menu.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(92);
                columns.AddComponentParameter(93, "FieldName", "Importe");
                columns.AddComponentParameter(94, "Caption", LanguageService.IMPORTE);
                columns.AddComponentParameter(95, "Width", "107");
                columns.AddComponentParameter(96, "DisplayFormat", "{0:#,0.00 }");
                columns.AddAttribute(97, "FilterMenuTemplate", (RenderFragment<GridDataColumnFilterMenuTemplateContext>)(context => menu =>
                {
                    menu.OpenComponent<FilterIntRange>(98);
                    menu.AddComponentParameter(99, "FilterContext", context);
                    menu.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<DxGridDataColumn>(101);
                columns.AddComponentParameter(102, "FieldName", "Divisa");
                columns.AddComponentParameter(103, "Caption", LanguageService.DIVISA);
                columns.AddComponentParameter(104, "Width", "110");
                // Hidden by default. The column chooser can show it, and RestoreLayout's default
                // keeps it hidden too.
                columns.AddComponentParameter(105, "Visible", false);
                columns.CloseComponent();

                // Ver factura
                columns.OpenComponent<DxGridDataColumn>(107);
                // View column. Clicking the icon opens the invoice PDF through OpenDocumentFactura
                // using IdFactura, not the id field named here. Stopping propagation keeps the
                // click from also reaching the grid row's own click handling.
                columns.AddComponentParameter(108, "FieldName", "id");
                columns.AddComponentParameter(109, "Caption", LanguageService.VER);
                columns.AddComponentParameter(110, "Width", "84");
                columns.AddAttribute(111, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
                {
                    if (cellContext.DataItem is RecupIvaDTO document)
                    {
                        cell.OpenElement(112, "div");
                        cell.AddAttribute(113, "class", "d-flex justify-content-center");
                        cell.OpenElement(114, "svg");
                        cell.AddAttribute(115, "style", "cursor: pointer");
                        cell.AddEventStopPropagationAttribute(116, "onclick", true);
                        cell.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(117, "onclick",
                            EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OpenDocumentFactura(document.IdFactura)));
                        cell.AddAttribute(118, "xmlns", "http://www.w3.org/2000/svg");
                        cell.AddAttribute(119, "width", "1.5em");
                        cell.AddAttribute(120, "height", "1.5em");
                        cell.AddAttribute(121, "viewBox", "0 0 512 512");
                        cell.AddMarkupContent(122, "<circle cx=\"256\" cy=\"256\" r=\"64\" fill=\"currentColor\"></circle><path fill=\"currentColor\" d=\"M394.82 141.18C351.1 111.2 304.31 96 255.76 96c-43.69 0-86.28 13-126.59 38.48C88.52 160.23 48.67 207 16 256c26.42 44 62.56 89.24 100.2 115.18C159.38 400.92 206.33 416 255.76 416c49 0 95.850-15.07 139.3-44.79C433.31 345 469.71 299.82 496 256c-26.38-43.43-62.9-88.56-101.18-114.82M256 352a96 96 0 1 1 96-96a96.11 96.11 0 0 1-96 96\"></path>");
                        cell.CloseElement();
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();
            }));

            // Totales
            builder.AddAttribute(123, "TotalSummary", (RenderFragment)(summary =>
            {
                // Totals over the grid data: a count of IdFactura values and sums of Importe and
                // CuotaIVA. All three are formatted by HelperService.OnSummaryDisplayText.
                summary.OpenComponent<DxGridSummaryItem>(124);
                summary.AddComponentParameter(125, "SummaryType", GridSummaryItemType.Count);
                summary.AddComponentParameter(126, "FieldName", "IdFactura");
                summary.CloseComponent();

                summary.OpenComponent<DxGridSummaryItem>(128);
                summary.AddComponentParameter(129, "SummaryType", GridSummaryItemType.Sum);
                summary.AddComponentParameter(130, "FieldName", "Importe");
                summary.CloseComponent();

                summary.OpenComponent<DxGridSummaryItem>(132);
                summary.AddComponentParameter(133, "SummaryType", GridSummaryItemType.Sum);
                summary.AddComponentParameter(134, "FieldName", "CuotaIVA");
                summary.CloseComponent();
            }));

            // Detalle de tickets por factura
            builder.AddAttribute(135, "DetailRowTemplate", (RenderFragment<GridDetailRowTemplateContext>)(detailContext => detail =>
            {
                // Runs on every render of the detail row, so the reference check decides whether
                // to fetch. MainRowExpand is async void and is not awaited, so this pass shows
                // whatever detalleFactura holds now. The new tickets appear after MainRowExpand
                // finishes and calls StateHasChanged.
                if ((object?)CurrentFactura != detailContext.DataItem)
                {
                    CurrentFactura = detailContext.DataItem as RecupIvaDTO;
                    MainRowExpand(CurrentFactura);
                }

                detail.OpenComponent<RadzenCard>(136);
                detail.AddComponentParameter(137, "Style", "margin-bottom:20px");
                detail.AddAttribute(138, "ChildContent", (RenderFragment)(card =>
                {
                    // Ticket grid for the expanded invoice. Column filters combine with OR and
                    // ignore case.
                    card.OpenComponent<RadzenDataGrid<RecupIvaDTO>>(139);
                    card.AddComponentParameter(140, "FilterMode", Radzen.FilterMode.SimpleWithMenu);
                    card.AddComponentParameter(141, "AllowColumnResize", true);
                    card.AddComponentParameter(142, "HideGroupedColumn", true);
                    card.AddComponentParameter(143, "Data", detalleFactura);
                    card.AddComponentParameter(144, "ColumnWidth", "300px");
                    card.AddComponentParameter(145, "LogicalFilterOperator", Radzen.LogicalFilterOperator.Or);
                    card.AddComponentParameter(146, "FilterCaseSensitivity", Radzen.FilterCaseSensitivity.CaseInsensitive);
                    card.AddAttribute(147, "Columns", (RenderFragment)(tickets =>
                    {
                        tickets.OpenComponent<RadzenDataGridColumn<RecupIvaDTO>>(148);
                        tickets.AddComponentParameter(149, "Property", "IdTicket");
                        tickets.AddComponentParameter(150, "Title", LanguageService.IDTICKET);
                        tickets.AddComponentParameter(151, "Width", "90px");
                        tickets.CloseComponent();

                        tickets.OpenComponent<RadzenDataGridColumn<RecupIvaDTO>>(153);
                        tickets.AddComponentParameter(154, "Property", "Liquidacion");
                        tickets.AddComponentParameter(155, "Title", LanguageService.LIQUIDACION);
                        tickets.CloseComponent();

                        tickets.OpenComponent<RadzenDataGridColumn<RecupIvaDTO>>(157);
                        tickets.AddComponentParameter(158, "Property", "Empleado");
                        tickets.AddComponentParameter(159, "Title", LanguageService.EMPLEADO);
                        tickets.AddComponentParameter(160, "Width", "60px");
                        tickets.CloseComponent();

                        tickets.OpenComponent<RadzenDataGridColumn<RecupIvaDTO>>(162);
                        tickets.AddComponentParameter(163, "Property", "CuotaIVA");
                        tickets.AddComponentParameter(164, "Title", LanguageService.CUOTA_IVA);
                        tickets.AddComponentParameter(165, "TextAlign", Radzen.TextAlign.Right);
                        tickets.AddComponentParameter(166, "Width", "50px");
                        tickets.CloseComponent();

                        tickets.OpenComponent<RadzenDataGridColumn<RecupIvaDTO>>(168);
                        tickets.AddComponentParameter(169, "Property", "Importe");
                        tickets.AddComponentParameter(170, "Title", LanguageService.IMPORTE);
                        tickets.AddComponentParameter(171, "TextAlign", Radzen.TextAlign.Right);
                        tickets.AddComponentParameter(172, "Width", "50px");
                        tickets.CloseComponent();

                        tickets.OpenComponent<RadzenDataGridColumn<RecupIvaDTO>>(174);
                        tickets.AddComponentParameter(175, "Property", "Divisa");
                        tickets.AddComponentParameter(176, "Title", LanguageService.DIVISA);
                        tickets.AddComponentParameter(177, "Width", "60px");
                        tickets.CloseComponent();

                        tickets.OpenComponent<RadzenDataGridColumn<RecupIvaDTO>>(179);
                        tickets.AddComponentParameter(180, "Width", "75px");
                        tickets.AddComponentParameter(181, "Title", LanguageService.DOCUMENTO);
                        tickets.AddComponentParameter(182, "Property", "id");
                        // Each ticket's icon opens OpenDocument with IdTicket. For the fallback
                        // row built by MainRowExpand, IdTicket equals the invoice's IdFactura.
                        tickets.AddAttribute(183, "Template", (RenderFragment<RecupIvaDTO>)(item => link =>
                        {
                            link.OpenElement(184, "div");
                            link.AddAttribute(185, "class", "d-flex justify-content-center");
                            link.OpenElement(186, "svg");
                            link.AddAttribute(187, "style", "cursor: pointer");
                            link.AddEventStopPropagationAttribute(188, "onclick", true);
                            link.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(189, "onclick",
                                EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OpenDocument(item.IdTicket)));
                            link.AddAttribute(190, "xmlns", "http:www.w3.org/2000/svg");
                            link.AddAttribute(191, "width", "1.5em");
                            link.AddAttribute(192, "height", "1.5em");
                            link.AddAttribute(193, "viewBox", "0 0 512 512");
                            link.AddMarkupContent(194, "<circle cx=\"256\" cy=\"256\" r=\"64\" fill=\"currentColor\"></circle><path fill=\"currentColor\" d=\"M394.82 141.18C351.1 111.2 304.31 96 255.76 96c-43.69 0-86.28 13-126.59 38.48C88.52 160.23 48.67 207 16 256c26.42 44 62.56 89.24 100.2 115.18C159.38 400.92 206.33 416 255.76 416c49 0 95.85-15.07 139.3-44.79C433.31 345 469.71 299.82 496 256c-26.38-43.43-62.9-88.56-101.18-114.82M256 352a96 96 0 1 1 96-96a96.11 96.11 0 0 1-96 96\"></path>");
                            link.CloseElement();
                            link.CloseElement();
                        }));
                        tickets.CloseComponent();
                    }));
                    card.CloseComponent();
                }));
                detail.CloseComponent();
            }));
            // Grid is assigned only after the DxGrid component has rendered. Every method that
            // calls Grid depends on that having happened.
            builder.AddComponentReferenceCapture(195, value => Grid = (DxGrid)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        void ColumnChooserButton_Click()
        {
            // Opens the DevExpress column chooser on the captured grid.
            Grid.ShowColumnChooser();
        }

        void OnGroupRowRender(GroupRowRenderEventArgs args)
        {
            // A null value leaves expansion to the grid's default, while false collapses group
            // rows.
            args.Expanded = groupsExpanded;
        }

        void RowRender(RowRenderEventArgs<DocumentDTO> args)
        {
            // A row can be expanded only when Helper reports the document as audited or as a
            // duplicate.
            args.Expandable = Helper.esAudit(args.Data) || Helper.esDuplicado(args.Data);
        }

        protected override async Task OnInitializedAsync()
        {
            // ManageAuth receives the authentication state, a selector that picks the
            // RECUPERACION_IVA permission, the navigation manager and the user info service. Its
            // boolean result becomes Access.
            bool test = await HelperService.ManageAuth(
                await authenticationState!,
                (permisos) => permisos.RECUPERACION_IVA,
                UriHelper,
                UserInfoService
            );

            Access = test;

            if (Access)
            {
                await filter.InitializeAsync();
                // Re-renders once the filter is initialised, so Filters shows it before the
                // remaining awaits complete.
                StateHasChanged();

                // Usando el método async para obtener datos del localStorage
                var gridConfigData = await LocalStorageService.GetLocalStorageItemAsync(ITEM_GRID_CONFIG_KEY);
                // Only a non-empty stored value is deserialised, and malformed JSON throws
                // JsonException, which ends initialisation. A stored JSON null yields null, which
                // the next check skips.
                if (!string.IsNullOrEmpty(gridConfigData))
                {
                    Layout = System.Text.Json.JsonSerializer.Deserialize<GridLayout>(gridConfigData);
                }

                if (Layout != null) Grid.LoadLayout(Layout.Layout);

                // Clients feed the Filters component. Incident types are fetched with
                // LocalStorageService passed along, and the final StateHasChanged renders both.
                Clientes = await ClientService.GetClientesAsync();

                Incidencias = await DocumentService.GetTiposIncidenciasAsync(LocalStorageService);
                StateHasChanged();
            }
        }

        private async Task GetDocuments()
        {
            // The loading flags are set first so Filters and group rows reflect the pending load.
            // They are reset after either outcome of the count check.
            isLoading = true;
            groupsExpanded = false;

            // FetchCountData receives the dialog service, three numeric thresholds, the filter and
            // three flags. Items is replaced only when it returns true, otherwise the previous
            // rows stay visible.
            if (await DocumentService.FetchCountData(DialogService, 500000, 10000, 0.00078, filter, showOnlyIssues, true, false))
            {
                Items = await RecuperacionIVAService.GetDocumentsAsync(filter, showOnlyIssues, false);

                // Records the row count, so 37 returned invoices give a GridPageSize of 37.
                GridPageSize = Items.Count();
            }

            isLoading = false;
            groupsExpanded = null;

            StateHasChanged();
        }

        private async Task OnDownloadClick()
        {
            isDownloading = true;
            try
            {
                // The file name carries a timestamp of day, month, year, hours, minutes and
                // seconds with no separators.
                string fileName = $"Tickets_{DateTime.Now:ddMMyyyyHHmmss}.xlsx";
                var allItems = ExcelHelper.CreateGeneric<DocumentDTO>.Create(await GetDocumentsToDownload(), false);

                // The workbook bytes are sent as Base64 to the browser function saveAsFile
                // together with the file name.
                await js.InvokeAsync<object>("saveAsFile", fileName, Convert.ToBase64String(allItems));
            }
            finally
            {
                // Runs in finally, so the flag is cleared and the page re-renders even when
                // building the workbook or the JavaScript call throws.
                isDownloading = false;
                StateHasChanged();
            }
        }

        public async Task RevisadoChanged(bool value, object data)
        {
            // Data that is not a DocumentDTO is ignored.
            DocumentDTO? doc = data as DocumentDTO;
            if (doc != null)
            {
                doc.Revisado = value;
                // The value is set optimistically before the PUT. A non-success status flips it
                // back, so the checkbox returns to its earlier state. bool.ToString() sends "True"
                // or "False" in the query string.
                if (!(await client.PutAsync($"ExpenseCheck?idTicket={doc.id}&revisado={value.ToString()}", null)).IsSuccessStatusCode)
                    doc.Revisado = !value;
            }
        }

        private async Task OpenDocument(int idTicket)
        {
            // Opens the Pdf component in a resizable, draggable 1024 by 768 dialog, with the
            // ticket id as DocumentId.
            await DialogService.OpenAsync<Pdf>($"{LanguageService.DOCUMENTO} {idTicket}",
            new Dictionary<string, object?>() { { "DocumentId", idTicket } },
            new DialogOptions() { Width = $"1024px", Height = $"768px", Resizable = true, Draggable = true });
        }

        private async Task OpenValidDocuments(DocumentDTO doc)
        {
            // Looks up a document id by provider, type and group. Nothing opens when the lookup
            // returns null.
            int? doc_transaction_id = await DocumentService.GetValidDocumentAsync(doc.idProveedor, doc.idTipo, doc.idGrupo);
            if (doc_transaction_id != null)
            {
                await OpenDocument(doc_transaction_id.GetValueOrDefault());
            }
        }

        private async Task OpenDocumentFactura(int idTicket)
        {
            // Same dialog as OpenDocument, but it also passes esFactura set to true to the Pdf
            // component.
            await DialogService.OpenAsync<Pdf>($"{LanguageService.DOCUMENTO} {idTicket}",
            new Dictionary<string, object?>() { { "DocumentId", idTicket }, { "esFactura", true } },
            new DialogOptions() { Width = $"1024px", Height = $"768px", Resizable = true, Draggable = true });
        }

        void OnRowSelect(RecupIvaDTO row)
        {
            // Recreates the list if it is null, so the toggle below always has a target.
            if (selectedItems == null)
            {
                selectedItems = new List<RecupIvaDTO>();
            }

            // Toggles membership. Ticking a row adds it, and ticking it again removes it, leaving
            // the list as before.
            if (selectedItems.Contains(row))
            {
                selectedItems.Remove(row);
            }
            else
            {
                selectedItems.Add(row);
            }
        }

        private async void SaveLayout()
        {
            // Guardar configuración de columnas en LocalStorage
            Layout = new GridLayout
            {
                LayoutKey = "LayoutDocsInter",
                Layout = Grid.SaveLayout()
            };

            // Removes the old entry and then writes the new one under the same key. The layout is
            // stored as indented JSON under the LayoutDocsInter layout key.
            await LocalStorageService.RemoveLocalStorageItemAsync(ITEM_GRID_CONFIG_KEY);
            await LocalStorageService
                .SetLocalStorageItemAsync(ITEM_GRID_CONFIG_KEY,
                System.Text.Json.JsonSerializer
                .Serialize(Layout, new JsonSerializerOptions()
                { 
                    WriteIndented = true,
                }));

            // Mostrar diálogo de confirmación
            await DialogService.OpenAsync(LanguageService.NOTIFICACION ?? "", ds 
                => builder => builder.AddContent(0, LanguageService.CONFIG_COLUMN_SAVE ?? ""),
                new DialogOptions() { Width = "400px", Height = "150px" });
        }

        private async void RestoreLayout()
        {
            // Fixed default layout with the same columns, widths, hidden Divisa and page size 12
            // as BuildRenderTree. Any column change in BuildRenderTree must be mirrored here, or
            // restoring will not match the rendered grid.
            const string jsonResult = "{\r\n  \"LayoutKey\": \"LayoutDocsNacional\",\r\n  \"Layout\": {\r\n    \"PageSize\": 12,\r\n    \"Columns\": [\r\n      {\r\n        \"Width\": \"66\",\r\n        \"FieldName\": \"RecupIvaDTO\"\r\n      },\r\n      {\r\n        \"Width\": \"108\",\r\n        \"FieldName\": \"IdFactura\"\r\n      },\r\n      {\r\n        \"MinWidth\": \"136\",\r\n        \"FieldName\": \"Proveedor\"\r\n      },\r\n      {\r\n        \"Width\": \"220\",\r\n        \"FieldName\": \"TipoProveedor\"\r\n      },\r\n      {\r\n        \"Width\": \"138\",\r\n        \"FieldName\": \"PaisProveedor\"\r\n      },\r\n      {\r\n        \"Width\": \"166\",\r\n        \"FieldName\": \"Referencia\"\r\n      },\r\n      {\r\n        \"Width\": \"115\",\r\n        \"FieldName\": \"FacturaFecha\"\r\n      },\r\n      {\r\n        \"Width\": \"160\",\r\n        \"FieldName\": \"CuotaIVA\"\r\n      },\r\n      {\r\n        \"Width\": \"107\",\r\n        \"FieldName\": \"Importe\"\r\n      },\r\n      {\r\n        \"Visible\": false,\r\n        \"Width\": \"110\",\r\n        \"FieldName\": \"Divisa\"\r\n      },\r\n      {\r\n        \"Width\": \"84\",\r\n        \"FieldName\": \"id\"\r\n      }\r\n    ]\r\n  }\r\n}";

            // Limpiar configuración existente
            await LocalStorageService.RemoveLocalStorageItemAsync(ITEM_GRID_CONFIG_KEY);

            // Establecer configuración predeterminada
            await LocalStorageService.SetLocalStorageItemAsync(ITEM_GRID_CONFIG_KEY, jsonResult);

            Layout = System.Text.Json.JsonSerializer.Deserialize<GridLayout>(jsonResult);

            // Applies the default to the live grid at once, then re-renders.
            if (Layout != null) Grid.LoadLayout(Layout.Layout);

            StateHasChanged();
        }

        private async Task<IEnumerable<DocumentDTO>> GetDocumentsToDownload()
        {
            return new List<DocumentDTO>();
        }

        private async void MainRowExpand(RecupIvaDTO? doc)
        {
            // Fetches the tickets belonging to the invoice's IdFactura.
            detalleFactura = await RecuperacionIVAService.GetDocumentsByFactura(doc.IdFactura);
            if(detalleFactura == null || !detalleFactura.Any())
            {
                // With no tickets, the invoice itself becomes the single detail row, and its
                // IdTicket is set to IdFactura so the row's document link opens that id. This
                // changes the same object shown in the main grid.
                doc.IdTicket = doc.IdFactura;
                detalleFactura = new List<RecupIvaDTO> { doc };
            }
            // Re-renders so the detail template picks up the new detalleFactura.
            StateHasChanged();
        }

        private async void TiquesRowExpand(RecupIvaDTO doc)
        {
            // Only triggers a re-render.
            StateHasChanged();
        }

        private void TiquesRowRender(RowRenderEventArgs<RecupIvaDTO> args)
        {
            // Marks every ticket row as expandable.
            args.Expandable = true;
        }
    }
}
