/*
 * Blazor page for auditing expense documents: after an access check it loads saved filters, client
 * and incidence lookups and the saved grid layout, then waits for the Filters component to request
 * data. GetDocuments first asks DocumentService.FetchCountData whether the query may run and only
 * then replaces Items, which feeds both the DevExpress grid and the Filters component. Rows can be
 * ticked into selectedItems, marked as reviewed through an HTTP PUT, or expanded into a detail row
 * whose duplicate list is fetched by GetDocumentsMatch and kept in the shared Duplicados field.
 * The download path runs GetDocumentsToDownload over the ticked rows, or all rows when none are
 * ticked, adds PDF names and duplicate/original labels, and hands an Excel file to the browser
 * through JavaScript.
 */
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Audit.UI.Shared.Components;
using Audit.UI.Shared.Components.DxCustom;

namespace Audit.UI.Pages.Audit_Analytics
{
    /// <summary>
    /// Routed page component whose whole UI is produced in BuildRenderTree and the builder helpers
    /// below; all injected services are set by the framework before OnInitializedAsync runs.
    /// </summary>
    [Route("/audit/documents")]
    public class Documents : ComponentBase
    {
        [Inject]
        private LayoutService? LayoutService { get; set; }

        [Inject]
        private TokenProvider? Token { get; set; }

        [Inject]
        private LanguageService? LanguageService { get; set; }

        [Inject]
        private UserInfoService? UserInfoService { get; set; }

        [Inject]
        private LocalStorageService? LocalStorageService { get; set; }

        [Inject]
        private ClientService? ClientService { get; set; }

        [Inject]
        private DocumentService? DocumentService { get; set; }

        /// <summary>
        /// Shared Filter object that holds the query criteria; it is passed to the Filters
        /// component, to FetchCountData and to GetDocumentsAsync, and its AllowQuery flag drives
        /// QueryIsDisabled.
        /// </summary>
        [Inject]
        private Filter? filter { get; set; }

        [Inject]
        private DialogService? DialogService { get; set; }

        [Inject]
        private IJSRuntime? js { get; set; }

        [Inject]
        private ILoginService login { get; set; }

        /// <summary>
        /// Supplied by an enclosing authentication cascade and awaited once in OnInitializedAsync
        /// to decide Access.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState>? authenticationState { get; set; }

        [Inject]
        private NavigationManager UriHelper { get; set; }

        /// <summary>
        /// Used only by RevisadoChanged; the relative "ExpenseCheck" URI needs this HttpClient to
        /// have a base address.
        /// </summary>
        [Inject] private HttpClient client { get; set; }

        /// <summary>
        /// Storage key shared by LoadLayout, SaveLayout and RestoreLayout, so all three read and
        /// write the same saved grid layout.
        /// </summary>
        private const string ITEM_GRID_CONFIG_KEY = "configGridDocs";

        /// <summary>
        /// Inner SVG content that AddEyeIcon puts inside the svg element it opens; the 512 by 512
        /// viewBox set there matches this markup.
        /// </summary>
        private const string EYE_ICON_MARKUP = "<circle cx=\"256\" cy=\"256\" r=\"64\" fill=\"currentColor\"></circle><path fill=\"currentColor\" d=\"M394.82 141.18C351.1 111.2 304.31 96 255.76 96c-43.69 0-86.28 13-126.59 38.48C88.52 160.23 48.67 207 16 256c26.42 44 62.56 89.24 100.2 115.18C159.38 400.92 206.33 416 255.76 416c49 0 95.85-15.07 139.3-44.79C433.31 345 469.71 299.82 496 256c-26.38-43.43-62.9-88.56-101.18-114.82M256 352a96 96 0 1 1 96-96a96.11 96.11 0 0 1-96 96\"></path>";

        // Datos
        private IEnumerable<DocumentDTO> Items { get; set; } = new List<DocumentDTO>();
        /// <summary>
        /// Null until OnInitializedAsync loads them; the Filters component receives whatever value
        /// is current at each render.
        /// </summary>
        private IEnumerable<SociedadDTO>? Clientes { get; set; }
        private IEnumerable<TipoDTO>? Incidencias { get; set; }
        /// <summary>
        /// Identifies which row the contents of Duplicados belong to; BuildDetailRow compares it by
        /// reference, not by id.
        /// </summary>
        private DocumentDTO CurrentDocument { get; set; } = new DocumentDTO();
        /// <summary>
        /// A single list shared by every detail row; GetDocumentsMatch replaces it only when the
        /// response is for CurrentDocument.
        /// </summary>
        private IEnumerable<DuplicadoDTO> Duplicados { get; set; } = new List<DuplicadoDTO>();

        /// <summary>
        /// Starts true, so the first query asks only for documents with incidences unless the user
        /// switches it off; passed to both FetchCountData and GetDocumentsAsync.
        /// </summary>
        private bool showOnlyIssues { get; set; } = true;

        /// <summary>
        /// Only stores the new value; no reload happens until the next GetDocuments call reads it.
        /// </summary>
        void OnShowOnlyIssuesChanged(bool newValue)
        {
            showOnlyIssues = newValue;
        }

        /// <summary>
        /// False until the access check in OnInitializedAsync completes; while false, the page
        /// renders AuditNoContratado instead of the filters and grid.
        /// </summary>
        private bool Access;
        private int GridPageSize;
        private bool isLoading = false;
        private bool isLoadingDuplicados = false;
        private bool isDownloading = false;
        /// <summary>
        /// True when querying is blocked or there is nothing to export, e.g. AllowQuery true with 0
        /// rows gives true, AllowQuery true with 3 rows gives false.
        /// </summary>
        private bool DownloadIsDisabled => QueryIsDisabled || Items == null || Items.Any() is false;
        private bool QueryIsDisabled => !filter.AllowQuery;

        // UI
        private bool? groupsExpanded;
        /// <summary>
        /// Rows ticked in the first grid column; membership uses DocumentDTO equality through
        /// Contains and Remove, and the list is cleared whenever a new result set is loaded.
        /// </summary>
        private IList<DocumentDTO> selectedItems { get; set; } = new List<DocumentDTO>();
        private GridLayout Layout { get; set; } = new GridLayout();

        #region Render

        /// <summary>
        /// Every sequence number here is a fixed literal so Blazor's diff can match frames between
        /// renders; keep them unique and unchanged when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Audit - ");
                title.AddContent(3, LanguageService.DOCUMENTOS);
            }));
            builder.CloseComponent();
            // Emitted on every render, whether or not the user has access, so the grid styles are
            // in place before the grid appears.
            builder.AddMarkupContent(4, "<style>\r\n    .dxbl-grid-table {\r\n        min-height: 681px !important;\r\n    }\r\n\r\n    .dxbl-grid-filter-menu-funnel-btn > .dxbl-image {\r\n        display: inline-block;\r\n        width: 1em;\r\n        height: 1em;\r\n        --svg: url(\"data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 12 12'%3E%3Cpath fill='%23000' d='M1 2.5a.5.5 0 0 1 .5-.5h9a.5.5 0 0 1 0 1h-9a.5.5 0 0 1-.5-.5m2 3a.5.5 0 0 1 .5-.5h5a.5.5 0 0 1 0 1h-5a.5.5 0 0 1-.5-.5M5 8a.5.5 0 0 0 0 1h2a.5.5 0 0 0 0-1z'/%3E%3C/svg%3E\");\r\n        background-color: currentColor;\r\n        -webkit-mask-image: var(--svg);\r\n        mask-image: var(--svg);\r\n        -webkit-mask-repeat: no-repeat;\r\n        mask-repeat: no-repeat;\r\n        -webkit-mask-size: 100% 100%;\r\n        mask-size: 100% 100%;\r\n    }\r\n</style>");

            // With access, the filters, toolbar and grid are rendered and the early return skips
            // the fallback component.
            if (Access)
            {
                builder.OpenComponent<Filters<DocumentDTO>>(5);
                builder.AddAttribute(6, "Filter", filter);
                builder.AddAttribute(7, "Clientes", Clientes);
                builder.AddAttribute(8, "IsLoading", isLoading);
                builder.AddAttribute(9, "ShowEmpleado", true);
                // Keeps the earliest selectable date four years back, the same limit
                // OnInitializedAsync applies to a restored filter.Desde.
                builder.AddAttribute(10, "MinDate", DateTime.Today.AddYears(-4));
                builder.AddAttribute(11, "ShowSoloIncidenciasButton", true);
                builder.AddAttribute(12, "SoloIncidenciasButton", showOnlyIssues);
                // Creating callbacks with this as receiver makes the page re-render after each
                // callback completes.
                builder.AddAttribute(13, "soloIncidenciasChanged", EventCallback.Factory.Create<bool>(this, OnShowOnlyIssuesChanged));
                builder.AddAttribute(14, "Incidencias", Incidencias);
                // The Filters component starts the query through this callback, which runs
                // GetDocuments.
                builder.AddAttribute(15, "GetDataAsync", EventCallback.Factory.Create(this, new Func<Task>(GetDocuments)));
                // Export button in Filters runs OnDownloadClick; IsDownloading lets it show
                // progress while the file is built.
                builder.AddAttribute(16, "DownloadReport", EventCallback.Factory.Create(this, new Func<Task>(OnDownloadClick)));
                builder.AddAttribute(17, "IsDownloading", isDownloading);
                builder.AddAttribute(18, "DataSource", Items);
                builder.CloseComponent();

                builder.OpenComponent<DxBarTools>(19);
                // SaveLayout and RestoreLayout are async void, so the toolbar callback returns
                // before the layout work finishes.
                builder.AddAttribute(20, "SaveLayout", EventCallback.Factory.Create(this, new Action(SaveLayout)));
                builder.AddAttribute(21, "RestoreLayout", EventCallback.Factory.Create(this, new Action(RestoreLayout)));
                builder.AddAttribute(22, "ColumnChooser", EventCallback.Factory.Create(this, new Action(ColumnChooserButton_Click)));
                builder.CloseComponent();

                builder.OpenComponent<DxGrid>(23);
                builder.AddAttribute(24, "Data", Items);
                builder.AddAttribute(25, "ShowGroupPanel", false);
                builder.AddAttribute(26, "AutoExpandAllGroupRows", true);
                builder.AddAttribute(27, "KeyboardNavigationEnabled", true);
                builder.AddAttribute(28, "PageSize", 12);
                builder.AddAttribute(29, "AutoCollapseDetailRow", true);
                builder.AddAttribute(30, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
                builder.AddAttribute(31, "FilterMenuButtonDisplayMode", GridFilterMenuButtonDisplayMode.Always);
                // Row, cell and summary text customization is delegated to static HelperService
                // methods shared with other grids.
                builder.AddAttribute(32, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(HelperService.Grid_CustomizeElement));
                builder.AddAttribute(33, "CustomizeSummaryDisplayText", new Action<GridCustomizeSummaryDisplayTextEventArgs>(HelperService.OnSummaryDisplayText));
                builder.AddAttribute(34, "style", "max-height: 80vh;min-height: 80vh; margin-top: 0.5rem;");
                builder.AddAttribute(35, "Columns", (RenderFragment)BuildColumns);
                builder.AddAttribute(36, "TotalSummary", (RenderFragment)BuildTotalSummary);
                // The grid calls this template for each expanded row, and BuildDetailRow receives
                // that row's context.
                builder.AddAttribute(37, "DetailRowTemplate", (RenderFragment<GridDetailRowTemplateContext>)(detailContext => detail => BuildDetailRow(detail, detailContext)));
                // Stores the rendered grid in Grid, which ColumnChooserButton_Click and the
                // LayoutService calls use.
                builder.AddComponentReferenceCapture(38, reference => Grid = (DxGrid)reference);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<AuditNoContratado>(39);
            builder.CloseComponent();
        }

        /// <summary>
        /// Column FieldNames, order and fixed widths match the default layout JSON passed in
        /// RestoreLayout, so changes here need the same change there.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<DxGridDataColumn>(0);
            // FieldName "DocumentDTO" is only a key; the cell template ignores the field value and
            // draws a selection checkbox for the row object.
            columns.AddAttribute(1, "FieldName", "DocumentDTO");
            columns.AddAttribute(2, "Width", "66");
            columns.AddAttribute(3, "HeaderCaptionTemplate", (RenderFragment<GridColumnHeaderCaptionTemplateContext>)(context => header =>
            {
                // Style emitted inside the header caption that hides buttons in the second header
                // cell of each table row.
                header.AddMarkupContent(0, "<style>\r\n                        tr > th:nth-child(2) button {\r\n                            display: none !important;\r\n                        }\r\n                    </style>\r\n                    ");
                header.AddMarkupContent(1, "<div class=\"d-flex justify-content-center\"><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"2em\" height=\"2em\" viewBox=\"0 0 24 24\"><path fill=\"currentColor\" d=\"m12 15.577l-3.538-3.539l.707-.719L11.5 13.65V5h1v8.65l2.33-2.33l.708.718zM6.615 19q-.69 0-1.152-.462Q5 18.075 5 17.385v-2.423h1v2.423q0 .23.192.423q.193.192.423.192h10.77q.23 0 .423-.192q.192-.193.192-.423v-2.423h1v2.423q0 .690-.462 1.152q-.463.463-1.153.463z\"></path></svg></div>");
            }));
            columns.AddAttribute(4, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
            {
                if (cellContext.DataItem is DocumentDTO value)
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "d-flex justify-content-center");
                    cell.OpenComponent<RadzenCheckBox<bool>>(2);
                    cell.AddAttribute(3, "TriState", false);
                    // The checked state is recomputed from selectedItems at each render, so the
                    // box follows the list rather than its own state.
                    cell.AddAttribute(4, "Value", selectedItems != null && selectedItems.Contains(value));
                    // The new bool is ignored and OnRowSelect simply toggles the row, which keeps
                    // the box and the list from drifting apart.
                    cell.AddAttribute(5, "Change", EventCallback.Factory.Create<bool>(this, args => OnRowSelect(value)));
                    cell.CloseComponent();
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(5);
            columns.AddAttribute(6, "FieldName", "Revisado");
            columns.AddAttribute(7, "Caption", LanguageService.REVISADO_CLIENTE);
            columns.AddAttribute(8, "Width", "90");
            columns.AddAttribute(9, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
            {
                if (cellContext.DataItem is DocumentDTO value)
                {
                    cell.OpenComponent<RadzenCheckBox<bool>>(0);
                    cell.AddAttribute(1, "TriState", false);
                    cell.AddAttribute(2, "Name", "Revisado");
                    cell.AddAttribute(3, "Disabled", false);
                    // Change runs RevisadoChanged, which sends the PUT and reverts the value if
                    // the server rejects it.
                    cell.AddAttribute(4, "Change", EventCallback.Factory.Create<bool>(this, args => RevisadoChanged(args, value)));
                    cell.AddAttribute(5, "Value", value.Revisado);
                    // ValueChanged writes the same value onto the row so the grid shows it at
                    // once; RevisadoChanged may later flip it back.
                    cell.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, newValue => value.Revisado = newValue));
                    cell.CloseComponent();
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(10);
            columns.AddAttribute(11, "FieldName", "Liquidacion");
            columns.AddAttribute(12, "Caption", LanguageService.LIQUIDACION);
            columns.AddAttribute(13, "Width", "166");
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(14);
            columns.AddAttribute(15, "FieldName", "FechaLiquidacion");
            columns.AddAttribute(16, "Caption", LanguageService.FECHA_LIQUIDACION);
            columns.AddAttribute(17, "DisplayFormat", "dd/MM/yyyy");
            columns.AddAttribute(18, "Width", "106");
            // Replaces the default filter menu of this date column with the FilterDataRange
            // component.
            columns.AddAttribute(19, "FilterMenuTemplate", DateRangeFilter);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(20);
            columns.AddAttribute(21, "FieldName", "Empleado");
            columns.AddAttribute(22, "Caption", LanguageService.EMPLEADO);
            columns.AddAttribute(23, "Width", "98");
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(24);
            columns.AddAttribute(25, "FieldName", "Gasto");
            columns.AddAttribute(26, "Caption", LanguageService.GASTOS);
            columns.AddAttribute(27, "MinWidth", 110);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(28);
            columns.AddAttribute(29, "FieldName", "Categoria");
            columns.AddAttribute(30, "Caption", LanguageService.CATEGORIA);
            columns.AddAttribute(31, "MinWidth", 108);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(32);
            columns.AddAttribute(33, "FieldName", "Incidencias");
            columns.AddAttribute(34, "Caption", LanguageService.INCIDENCIA);
            columns.AddAttribute(35, "MinWidth", 137);
            columns.AddAttribute(36, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
            {
                if (cellContext.DataItem is DocumentDTO c)
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "style", "color: red;");
                    // Incidence text is shown as-is in red; only the colour differs from a plain
                    // column.
                    cell.AddContent(2, c.Incidencias);
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(37);
            columns.AddAttribute(38, "FieldName", "FechaTicket");
            columns.AddAttribute(39, "Caption", LanguageService.FECHA_TICKET);
            columns.AddAttribute(40, "DisplayFormat", "dd/MM/yyyy");
            columns.AddAttribute(41, "MinWidth", 91);
            columns.AddAttribute(42, "FilterMenuTemplate", DateRangeFilter);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(43);
            columns.AddAttribute(44, "FieldName", "FechaTransaccion");
            columns.AddAttribute(45, "Caption", LanguageService.FECHA_GASTO);
            columns.AddAttribute(46, "DisplayFormat", "dd/MM/yyyy");
            columns.AddAttribute(47, "MinWidth", 88);
            columns.AddAttribute(48, "FilterMenuTemplate", DateRangeFilter);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(49);
            columns.AddAttribute(50, "FieldName", "Importe");
            columns.AddAttribute(51, "Caption", LanguageService.IMPORTE);
            columns.AddAttribute(52, "MinWidth", 98);
            columns.AddAttribute(53, "FilterMenuTemplate", IntRangeFilter);
            // Formatted amount plus a currency suffix taken from the signed-in user's divisa, not
            // from the row's Divisa column.
            columns.AddAttribute(54, "CellDisplayTemplate", AmountTemplate(c => HelperService.ApplyNumberFormat(c.Importe) + " " + HelperService.DivisaFormat(UserInfoService.UserInfo.divisa)));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(55);
            columns.AddAttribute(56, "FieldName", "Divisa");
            columns.AddAttribute(57, "Caption", LanguageService.DIVISA_IMPORTE);
            // Hidden by default but kept in the column set so layouts can show it; the default
            // layout JSON also marks it not visible.
            columns.AddAttribute(58, "Visible", false);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(59);
            columns.AddAttribute(60, "FieldName", "Liquidado");
            columns.AddAttribute(61, "Caption", LanguageService.LIQUIDADO);
            columns.AddAttribute(62, "MinWidth", 108);
            columns.AddAttribute(63, "FilterMenuTemplate", IntRangeFilter);
            columns.AddAttribute(64, "CellDisplayTemplate", AmountTemplate(c => HelperService.ApplyNumberFormat(c.Liquidado) + " " + HelperService.DivisaFormat(UserInfoService.UserInfo.divisa)));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(65);
            columns.AddAttribute(66, "FieldName", "divisaLiq");
            columns.AddAttribute(67, "Caption", LanguageService.DIVISA_LIQUIDADO);
            columns.AddAttribute(68, "Visible", false);
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(69);
            columns.AddAttribute(70, "FieldName", "Diferencia");
            columns.AddAttribute(71, "Caption", LanguageService.DIFERENCIA);
            columns.AddAttribute(72, "MinWidth", 108);
            columns.AddAttribute(73, "FilterMenuTemplate", IntRangeFilter);
            columns.AddAttribute(74, "CellDisplayTemplate", AmountTemplate(c => HelperService.ApplyNumberFormat(c.Diferencia) + " " + HelperService.DivisaFormat(UserInfoService.UserInfo.divisa)));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(75);
            columns.AddAttribute(76, "FieldName", "Impacto");
            columns.AddAttribute(77, "Caption", LanguageService.IMPACTO_ECONOMICO);
            columns.AddAttribute(78, "MinWidth", 112);
            columns.AddAttribute(79, "FilterMenuTemplate", IntRangeFilter);
            columns.AddAttribute(80, "CellDisplayTemplate", AmountTemplate(c => HelperService.ApplyNumberFormat(c.Impacto) + " " + HelperService.DivisaFormat(UserInfoService.UserInfo.divisa)));
            columns.CloseComponent();

            columns.OpenComponent<DxGridDataColumn>(81);
            // Cells in this column show only the clickable icon from AddEyeIcon, which opens the
            // row's PDF by its id.
            columns.AddAttribute(82, "FieldName", "id");
            columns.AddAttribute(83, "Caption", LanguageService.VER);
            columns.AddAttribute(84, "MinWidth", 66);
            columns.AddAttribute(85, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cell =>
            {
                if (cellContext.DataItem is DocumentDTO document)
                {
                    cell.OpenElement(0, "div");
                    cell.AddAttribute(1, "class", "d-flex justify-content-center");
                    AddEyeIcon(cell, 2, document.id);
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Footer totals: a row count on Liquidacion and sums on the four amount columns, with
        /// display text shaped by HelperService.OnSummaryDisplayText.
        /// </summary>
        private void BuildTotalSummary(RenderTreeBuilder summary)
        {
            summary.OpenComponent<DxGridSummaryItem>(0);
            summary.AddAttribute(1, "SummaryType", GridSummaryItemType.Count);
            summary.AddAttribute(2, "FieldName", "Liquidacion");
            summary.CloseComponent();

            summary.OpenComponent<DxGridSummaryItem>(3);
            summary.AddAttribute(4, "SummaryType", GridSummaryItemType.Sum);
            summary.AddAttribute(5, "FieldName", "Importe");
            summary.CloseComponent();

            summary.OpenComponent<DxGridSummaryItem>(6);
            summary.AddAttribute(7, "SummaryType", GridSummaryItemType.Sum);
            summary.AddAttribute(8, "FieldName", "Liquidado");
            summary.CloseComponent();

            summary.OpenComponent<DxGridSummaryItem>(9);
            summary.AddAttribute(10, "SummaryType", GridSummaryItemType.Sum);
            summary.AddAttribute(11, "FieldName", "Diferencia");
            summary.CloseComponent();

            summary.OpenComponent<DxGridSummaryItem>(12);
            summary.AddAttribute(13, "SummaryType", GridSummaryItemType.Sum);
            summary.AddAttribute(14, "FieldName", "Impacto");
            summary.CloseComponent();
        }

        /// <summary>
        /// Runs during rendering, so it starts the duplicate fetch only when a different row object
        /// is being shown; without the ReferenceEquals guard, each StateHasChanged from
        /// GetDocumentsMatch would re-render, start another fetch, and loop.
        /// </summary>
        private void BuildDetailRow(RenderTreeBuilder detail, GridDetailRowTemplateContext detailContext)
        {
            if (!ReferenceEquals(CurrentDocument, detailContext.DataItem))
            {
                CurrentDocument = detailContext.DataItem as DocumentDTO;
                // Fired without awaiting; the first render of a newly expanded row still shows the
                // previous Duplicados until the fetch completes and re-renders.
                _ = GetDocumentsMatch(detailContext.DataItem as DocumentDTO);
            }

            detail.OpenComponent<RadzenCard>(0);
            detail.AddAttribute(1, "Style", "margin-bottom:20px");
            detail.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.AddMarkupContent(0, "<span>Documentos Duplicados</span>:\r\n\r\n                    ");
                card.OpenComponent<RadzenDataGrid<DuplicadoDTO>>(1);
                card.AddAttribute(2, "FilterMode", Radzen.FilterMode.SimpleWithMenu);
                card.AddAttribute(3, "Style", "margin-top:20px");
                card.AddAttribute(4, "AllowColumnResize", true);
                card.AddAttribute(5, "HideGroupedColumn", true);
                // Reads the shared Duplicados field, which the grid's AutoCollapseDetailRow
                // setting lets belong to one open detail row at a time.
                card.AddAttribute(6, "Data", Duplicados);
                card.AddAttribute(7, "ColumnWidth", "300px");
                card.AddAttribute(8, "LogicalFilterOperator", Radzen.LogicalFilterOperator.Or);
                card.AddAttribute(9, "FilterCaseSensitivity", Radzen.FilterCaseSensitivity.CaseInsensitive);
                card.AddAttribute(10, "Columns", (RenderFragment)(dupColumns =>
                {
                    dupColumns.OpenComponent<RadzenDataGridColumn<DuplicadoDTO>>(0);
                    dupColumns.AddAttribute(1, "Property", "idTicket");
                    dupColumns.AddAttribute(2, "Title", LanguageService.IDTICKET);
                    dupColumns.AddAttribute(3, "Width", "120px");
                    dupColumns.CloseComponent();

                    dupColumns.OpenComponent<RadzenDataGridColumn<DuplicadoDTO>>(4);
                    dupColumns.AddAttribute(5, "Property", "liquidacion");
                    dupColumns.AddAttribute(6, "Title", LanguageService.LIQUIDACION);
                    dupColumns.AddAttribute(7, "Width", "120px");
                    dupColumns.CloseComponent();

                    dupColumns.OpenComponent<RadzenDataGridColumn<DuplicadoDTO>>(8);
                    dupColumns.AddAttribute(9, "Property", "empleado");
                    dupColumns.AddAttribute(10, "Title", LanguageService.EMPLEADO);
                    dupColumns.AddAttribute(11, "Width", "110px");
                    dupColumns.CloseComponent();

                    dupColumns.OpenComponent<RadzenDataGridColumn<DuplicadoDTO>>(12);
                    dupColumns.AddAttribute(13, "Property", "fecha");
                    dupColumns.AddAttribute(14, "Title", LanguageService.FECHA_LIQUIDACION);
                    dupColumns.AddAttribute(15, "Width", "90px");
                    dupColumns.AddAttribute(16, "Template", (RenderFragment<DuplicadoDTO>)(item => cell =>
                    {
                        // fecha is nullable; a null date yields an empty cell instead of an
                        // exception.
                        cell.AddContent(0, item.fecha?.ToString("dd/MM/yyyy"));
                    }));
                    dupColumns.CloseComponent();

                    dupColumns.OpenComponent<RadzenDataGridColumn<DuplicadoDTO>>(17);
                    dupColumns.AddAttribute(18, "Title", LanguageService.VER);
                    dupColumns.AddAttribute(19, "Property", "id");
                    dupColumns.AddAttribute(20, "Width", "135px");
                    dupColumns.AddAttribute(21, "Template", (RenderFragment<DuplicadoDTO>)(item => cell =>
                    {
                        // Passes the duplicate's idTicket, not its own id, so the dialog opens
                        // that ticket's document.
                        AddEyeIcon(cell, 0, item.idTicket);
                    }));
                    dupColumns.CloseComponent();
                }));
                card.CloseComponent();
            }));
            detail.CloseComponent();
        }

        /// <summary>
        /// Uses nine sequence numbers, from sequence to sequence + 8, so callers must leave that
        /// range free; the click is stopped from propagating so it does not also act on the
        /// enclosing grid row.
        /// </summary>
        private void AddEyeIcon(RenderTreeBuilder builder, int sequence, int idTicket)
        {
            builder.OpenElement(sequence, "svg");
            builder.AddAttribute(sequence + 1, "style", "cursor: pointer");
            builder.AddEventStopPropagationAttribute(sequence + 2, "onclick", true);
            // The lambda captures idTicket, so each icon opens the document it was rendered for.
            builder.AddAttribute(sequence + 3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDocument(idTicket)));
            builder.AddAttribute(sequence + 4, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(sequence + 5, "width", "1.5em");
            builder.AddAttribute(sequence + 6, "height", "1.5em");
            builder.AddAttribute(sequence + 7, "viewBox", "0 0 512 512");
            builder.AddMarkupContent(sequence + 8, EYE_ICON_MARKUP);
            builder.CloseElement();
        }

        /// <summary>
        /// Static property that builds a new fragment on each read; FilterDataRange receives the
        /// column's filter context to read and apply the range.
        /// </summary>
        private static RenderFragment<GridDataColumnFilterMenuTemplateContext> DateRangeFilter => context => filterMenu =>
        {
            filterMenu.OpenComponent<FilterDataRange>(0);
            filterMenu.AddAttribute(1, "FilterContext", context);
            filterMenu.CloseComponent();
        };

        /// <summary>
        /// Same pattern as DateRangeFilter, but hosting FilterIntRange for the numeric amount
        /// columns.
        /// </summary>
        private static RenderFragment<GridDataColumnFilterMenuTemplateContext> IntRangeFilter => context => filterMenu =>
        {
            filterMenu.OpenComponent<FilterIntRange>(0);
            filterMenu.AddAttribute(1, "FilterContext", context);
            filterMenu.CloseComponent();
        };

        /// <summary>
        /// Factory for amount cells: the delegate builds the display text from the row, and nothing
        /// is rendered for items that are not DocumentDTO.
        /// </summary>
        private static RenderFragment<GridDataColumnCellDisplayTemplateContext> AmountTemplate(Func<DocumentDTO, string> text) => cellContext => cell =>
        {
            if (cellContext.DataItem is DocumentDTO c)
            {
                cell.AddContent(0, text(c));
                cell.AddMarkupContent(1, "<span></span>");
            }
        };

        #endregion

        #region Functions

        /// <summary>
        /// Only reached from DxBarTools, which is rendered alongside the grid, so Grid has been
        /// captured by the time a user can click.
        /// </summary>
        private void ColumnChooserButton_Click()
        {
            Grid.ShowColumnChooser();
        }

        /// <summary>
        /// Passes the nullable groupsExpanded straight to each group row: false while loading, null
        /// once data is in.
        /// </summary>
        private void OnGroupRowRender(GroupRowRenderEventArgs args)
        {
            args.Expanded = groupsExpanded;
        }

        /// <summary>
        /// A document counts as duplicated when its incidence ids include 2 or 21; e.g. [5, 21]
        /// gives true, [5] gives false and null gives false.
        /// </summary>
        private bool esDuplicado(DocumentDTO doc)
        {
            return doc.idIncidencias != null && (doc.idIncidencias.Contains(2) || doc.idIncidencias.Contains(21));
        }

        /// <summary>
        /// Order matters: access check, then saved filters, date correction, lookups, a render so
        /// Filters receives them, and finally the saved grid layout.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The permission selector picks the AUDIT flag; the result alone decides whether the
            // page content or AuditNoContratado is shown.
            var access = await HelperService.ManageAuth(await authenticationState, permisos => permisos.AUDIT, UriHelper, UserInfoService);
            Access = access;
            if (Access)
            {
                // 1 - Recupero Filtros
                filter.InitializeAsync();

                // A restored start date older than the four-year minimum is reset to today, e.g. a
                // saved Desde five years back becomes today's date.
                if (filter.Desde < DateTime.Today.AddYears(-4))
                    filter.Desde = DateTime.Today;

                Clientes = await ClientService.GetClientesAsync();
                Incidencias = await DocumentService.GetTiposIncidenciasAsync(LocalStorageService);

                // Re-renders so the Filters component gets the loaded Clientes and Incidencias
                // before the layout step.
                StateHasChanged();

                // Applies the layout saved under ITEM_GRID_CONFIG_KEY to the captured grid.
                LayoutService.LoadLayout(ITEM_GRID_CONFIG_KEY, Grid);

                StateHasChanged();
            }

        }

        /// <summary>
        /// Runs in two phases: FetchCountData decides whether to continue, passing fixed arguments
        /// whose meaning lives in DocumentService, and only then are the documents themselves
        /// loaded.
        /// </summary>
        private async Task GetDocuments()
        {
            isLoading = true;
            groupsExpanded = false;

            //Si devuelve True, sigo con el proceso normal, si devuelve falso es que se ha restingido el ranog de fechas.
            if (await DocumentService.FetchCountData(DialogService, 250000, 2000, 0.002, filter, showOnlyIssues, false, nacional: true) is false)
            {
                // The early return also resets isLoading and groupsExpanded so the UI leaves the
                // loading state.
                isLoading = false;
                groupsExpanded = null;
                StateHasChanged();
                return;
            }

            // Replacing Items feeds both the grid and the Filters DataSource; clearing
            // selectedItems keeps ticks on old rows from being used by a later download.
            Items = await DocumentService.GetDocumentsAsync(filter, showOnlyIssues);
            selectedItems.Clear();

            // Count() walks the sequence once more just to record its size.
            GridPageSize = Items.Count();

            isLoading = false;
            groupsExpanded = null;
            StateHasChanged();
        }

        /// <summary>
        /// Stale-response guard: if the user expands row A and then row B, A's late result fails
        /// the ReferenceEquals check and is dropped. An HttpRequestException sends the user to
        /// Logout, and finally always clears isLoadingDuplicados and re-renders.
        /// </summary>
        public async Task GetDocumentsMatch(DocumentDTO doc)
        {
            isLoadingDuplicados = true;
            StateHasChanged();
            try
            {
                var duplicados = await DocumentService.GetDuplicadosAsync(doc);
                if (ReferenceEquals(doc, CurrentDocument))
                    Duplicados = duplicados;

                StateHasChanged();

            }
            catch (HttpRequestException)
            {
                UriHelper.NavigateTo("Logout", false);

            }
            finally
            {
                isLoadingDuplicados = false;
                StateHasChanged();
            }
        }


        /// <summary>
        /// Same loading and error pattern as GetDocumentsMatch, but returns the list instead of
        /// storing it; on an HttpRequestException it returns the empty list set at the start.
        /// </summary>
        public async Task<IEnumerable<DuplicadoDTO>> GetDuplicadoGrid(DocumentDTO doc)
        {
            isLoadingDuplicados = true;
            IEnumerable<DuplicadoDTO> duplicados = [];
            try
            {
                duplicados = await DocumentService.GetDuplicadoGridAsync(doc);
            }
            catch (HttpRequestException)
            {
                UriHelper.NavigateTo("Logout", false);

            }
            finally
            {
                isLoadingDuplicados = false;
                StateHasChanged();
            }

            return duplicados;
        }

        /// <summary>
        /// Builds the export file name from the current time as day, month, year, hours, minutes
        /// and seconds with no separators; the bytes go to the JavaScript saveAsFile function as
        /// Base64. finally clears isDownloading even when a step throws, though the exception still
        /// propagates.
        /// </summary>
        private async Task OnDownloadClick()
        {
            isDownloading = true;
            try
            {
                // This flag is passed to the Excel builder along with the rows.
                var daldanexInter = await UserInfoService.esDaldanexInter();
                var fileName = $"Tickets_{DateTime.Now:ddMMyyyyHHmmss}.xlsx";
                var bytes = ExcelHelper.CreateGeneric<DocumentDTO>.Create(await GetDocumentsToDownload(), daldanexInter);
                await js.InvokeAsync<object>("saveAsFile", fileName, Convert.ToBase64String(bytes));
            }
            finally
            {
                isDownloading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Optimistic update: the row is changed first, then a PUT with no body sends idTicket and
        /// revisado, where bool.ToString gives "True" or "False". A non-success status flips the
        /// value back, but an exception from PutAsync leaves the new value in place.
        /// </summary>
        public async Task RevisadoChanged(bool value, object data)
        {
            if (data is DocumentDTO item)
            {
                item.Revisado = value;
                if (!(await client.PutAsync($"ExpenseCheck?idTicket={item.id}&revisado={value.ToString()}", null)).IsSuccessStatusCode)
                    item.Revisado = !value;
            }
        }

        /// <summary>
        /// Opens the Pdf component in a Radzen dialog with DocumentId set; the title is the
        /// localized DOCUMENTO text followed by the ticket id.
        /// </summary>
        private async Task OpenDocument(int idTicket)
        {
            await DialogService.OpenAsync<Pdf>(
                $"{LanguageService.DOCUMENTO} {idTicket}",
                new Dictionary<string, object>() { { "DocumentId", idTicket } },
                new DialogOptions()
                {
                    Width = "1024px",
                    Height = "768px",
                    Resizable = true,
                    Draggable = true,
                });
        }

        /// <summary>
        /// Toggles the row in selectedItems: a second click on the same row removes it. The list is
        /// recreated first if it is null.
        /// </summary>
        private void OnRowSelect(DocumentDTO row)
        {

            if (selectedItems == null)
            {
                selectedItems = new List<DocumentDTO>();
            }
            if (selectedItems.Contains(row))
            {
                selectedItems.Remove(row);
            }
            else
            {
                selectedItems.Add(row);

            }
        }
        #endregion

        #region Grid
        /// <summary>
        /// Set by the reference capture in BuildRenderTree; it stays null while Access is false
        /// because the grid is never rendered then.
        /// </summary>
        DevExpress.Blazor.IGrid Grid { get; set; }

        /// <summary>
        /// Persists the grid's current layout under ITEM_GRID_CONFIG_KEY.
        /// </summary>
        private async void SaveLayout() => await LayoutService.SaveLayout(ITEM_GRID_CONFIG_KEY, Grid);

        /// <summary>
        /// Restores the layout from the embedded default JSON, whose column list and widths mirror
        /// BuildColumns; StateHasChanged is also passed as a callback so the service can trigger
        /// re-renders.
        /// </summary>
        private async void RestoreLayout()
        {
            StateHasChanged();
            await LayoutService.RestoreLayout(ITEM_GRID_CONFIG_KEY, "{\r\n  \"LayoutKey\": \"LayoutDocumentos\",\r\n  \"Layout\": {\r\n    \"PageSize\": 12,\r\n    \"Columns\": [\r\n      {\r\n        \"Width\": \"66\",\r\n        \"FieldName\": \"DocumentDTO\"\r\n      },\r\n      {\r\n        \"Width\": \"90\",\r\n        \"FieldName\": \"Revisado\"\r\n      },\r\n      {\r\n        \"Width\": \"166\",\r\n        \"FieldName\": \"Liquidacion\"\r\n      },\r\n      {\r\n        \"Width\": \"106\",\r\n        \"FieldName\": \"FechaLiquidacion\"\r\n      },\r\n      {\r\n        \"Width\": \"98\",\r\n        \"FieldName\": \"Empleado\"\r\n      },\r\n      {\r\n        \"FieldName\": \"Gasto\"\r\n      },\r\n      {\r\n        \"FieldName\": \"Categoria\"\r\n      },\r\n      {\r\n        \"FieldName\": \"Incidencias\"\r\n      },\r\n      {\r\n        \"FieldName\": \"FechaTicket\"\r\n      },\r\n      {\r\n        \"FieldName\": \"FechaTransaccion\"\r\n      },\r\n      {\r\n        \"FieldName\": \"Importe\"\r\n      },\r\n      {\r\n        \"Visible\": false,\r\n        \"FieldName\": \"Divisa\"\r\n      },\r\n      {\r\n        \"FieldName\": \"Liquidado\"\r\n      },\r\n      {\r\n        \"Visible\": false,\r\n        \"FieldName\": \"divisaLiq\"\r\n      },\r\n      {\r\n        \"FieldName\": \"Diferencia\"\r\n      },\r\n      {\r\n        \"FieldName\": \"Impacto\"\r\n      },\r\n      {\r\n        \"FieldName\": \"id\"\r\n      }\r\n    ]\r\n  }\r\n}", Grid, StateHasChanged);
            StateHasChanged();
        }
        #endregion

        /// <summary>
        /// Builds the export rows: it picks the rows, fills URL with PDF names in batches of 2000
        /// ids, labels duplicates and their Origen, fetches each duplicate's match, then labels the
        /// matching rows as Original. Results come back ordered by id.
        /// </summary>
        public async Task<IEnumerable<DocumentDTO>> GetDocumentsToDownload()
        {
            List<DocumentDTO> result = new();

            // Ticked rows win; e.g. 3 ticked rows export only those 3, while 0 ticked rows export
            // all Items.
            var selected = selectedItems is not null && selectedItems.Any()
                ? selectedItems
                : Items;


            const int batchSize = 2000;
            var ids = selected.Select(x => x.id).ToList();
            // Ids are sent in slices of batchSize; e.g. 4500 ids give calls for 2000, 2000 and 500
            // ids.
            for (int i = 0; i < ids.Count; i += batchSize)
            {
                var batchIds = ids.Skip(i).Take(batchSize).ToList();

                var historicos = await DocumentService.GetPdfInvoices(batchIds, false);

                foreach (var t in selected.Where(t => batchIds.Contains(t.id)))
                {
                    // URL becomes the Nombre of the entry whose Id equals the row id, or null when
                    // the batch returned none for it.
                    t.URL = historicos.FirstOrDefault(iwu => iwu.Id == t.id)?.Nombre;
                }
            }

            result.AddRange(selected);

            foreach (var item in result)
            {
                if (esDuplicado(item))
                {
                    item.Flag = "Duplicado";
                }

                // The check for 21 runs after the check for 2, so a row holding both codes ends
                // with "Duplicado mismo usuario".
                if (item.idIncidencias != null)
                {
                    if (item.idIncidencias.Contains(2))
                    {
                        item.Origen = "Duplicado otro usuario";
                    }
                    if (item.idIncidencias.Contains(21))
                    {
                        item.Origen = "Duplicado mismo usuario";
                    }
                }
            }

            var docsDups = result.Where(x => x.Flag == "Duplicado").ToList();

            // --- 2. Calcular MatchIdTicketOriginal para duplicados ---
            foreach (var docDup in docsDups)
            {
                // Looks the row up again by id; with unique ids this is the same object as docDup.
                // Each duplicate costs one awaited service call, run one after another.
                var doc = result.FirstOrDefault(x => x.id == docDup.id);
                doc.MatchIdTicketOriginal = await DocumentService.GetMatchWitoutIncidences(docDup.id);
            }

            // --- 3. Batch para documentos duplicados ---
            var docsToQuery = result.Where(x => x.Flag == "Duplicado").ToList();
            List<List<int>> idBatches = [];

            // Splits the duplicate ids into slices of batchSize, the same size as the PDF lookup.
            for (int i = 0; i < docsToQuery.Count(); i += batchSize)
            {
                idBatches.Add(docsToQuery.Skip(i).Take(batchSize).Select(x => x.id).ToList());
            }

            // --- 4. Batch para documentos duplicados ---
            foreach (var batch in idBatches)
            {
                var duplicatedDocs = await DocumentService.GetDocumentsDuplicadosAsync(batch);

                // A null response is skipped, so that batch simply adds no Original labels.
                if (duplicatedDocs is not null)
                {
                    foreach (var item in duplicatedDocs)
                    {
                        // Documentos relacionados por MatchIdTicketOriginal
                        var docs = result.Where(x => x.id == item.idMatch && string.IsNullOrEmpty(x.Flag));
                        foreach (var doc in docs)
                        {
                            doc.Flag = "Original";
                            // An original row points at itself through MatchIdTicketOriginal.
                            doc.MatchIdTicketOriginal = doc.id;

                            // Origen is taken from the duplicate's incidence codes with the same
                            // order as above, so code 21 wins over code 2.
                            var docIncidencias = result.Where(x => x.id == item.id).FirstOrDefault()?.idIncidencias;
                            if (docIncidencias?.Contains(2) == true)
                            {
                                doc.Origen = "Duplicado otro usuario";
                            }
                            if (docIncidencias?.Contains(21) == true)
                            {
                                doc.Origen = "Duplicado mismo usuario";
                            }
                        }
                    }
                }
            }
            // The rows are returned sorted by id whatever order they were selected in.
            return result.OrderBy(x => x.id);
        }

    }
}
