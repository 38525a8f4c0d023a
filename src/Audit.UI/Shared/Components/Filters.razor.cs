/*
 * Blazor component that renders a filter form bound to a parent-supplied Filter object, with
 * action buttons and, below them, a Syncfusion pivot grid over DataSource. Each input's
 * ValueChanged callback writes straight into Filter, so the parent sees edits without a separate
 * sync step. Submitting the form runs validation and then invokes the parent's GetDataAsync
 * callback. The parent then supplies new DataSource and IsLoading values, which decide whether the
 * pivot is drawn. The download and screenshot buttons go out through the DownloadReport callback
 * and a JavaScript call. The date pickers read cultureInfo, which OnInitializedAsync loads and
 * which is null on any render that happens before that lookup completes.
 */
using Audit.Model.DTOs;
using Audit.UI.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen.Blazor;
using Syncfusion.Blazor.PivotView;
using System.Globalization;
using System.Linq.Expressions;

namespace Audit.UI.Shared.Components
{
    /// <summary>
    /// TItem is the row type of DataSource and the type argument of the rendered SfPivotView, so
    /// both must agree.
    /// </summary>
    public class Filters<TItem> : ComponentBase
    {
        /// <summary>
        /// Must be non-null before the first render, because the form reads its members and
        /// QueryIsDisabled reads AllowQuery. Inputs mutate this instance in place rather than
        /// raising change events.
        /// </summary>
        [Parameter] public Filter Filter { get; set; }
        /// <summary>
        /// Feeds the multi-select customer dropdown, whose text comes from its Nombre member and
        /// whose value comes from its Id member. It also gates IsLoading.
        /// </summary>
        [Parameter] public IEnumerable<SociedadDTO> Clientes { get; set; }
        /// <summary>
        /// The incidence dropdown is rendered only when this is non-null and has at least one item.
        /// It reads its members named tipo and id.
        /// </summary>
        [Parameter] public IEnumerable<TipoDTO> Incidencias { get; set; }
        #region -- Parameters for filter options --
        [Parameter] public bool ShowEmpleado { get; set; } = true;
        [Parameter] public bool IsLoading
        {
            // Reports loading only when Clientes holds items and the stored flag is true. For
            // example, if the parent passes IsLoading = true while Clientes is null or empty, this
            // returns false: the query button is not shown busy, and the pivot may render.
            get => Clientes is not null && Clientes.Any() && _isLoading;
            set
            {
                _isLoading = value;
            }
        }
        
        [Parameter] public bool IsDownloading { get; set; } = false;
        [Parameter] public bool ShowSoloIncidenciasButton { get; set; } = false;
        [Parameter] public bool CanScreenshot { get; set; } = false;
        /// <summary>
        /// False forces the download button enabled whatever the data. True, the default, defers to
        /// whether DataSource has rows.
        /// </summary>
        [Parameter] public bool DownloadIsDisabledParam { get; set; } = true;
        [Parameter]
        public bool SoloIncidenciasButton
        {
            get => _soloIncidenciasButton;
            // Blazor assigns parameters through this setter, so a differing value pushed by the
            // parent also fires soloIncidenciasChanged. Equal values are ignored, which stops a
            // parent that echoes the value back from looping. The callback task is not awaited.
            set
            {
                if (_soloIncidenciasButton != value)
                {
                    _soloIncidenciasButton = value;
                    soloIncidenciasChanged.InvokeAsync(value);
                }
            }
        }
        [Parameter] public EventCallback<bool> soloIncidenciasChanged { get; set; }
        /// <summary>
        /// Also controls visibility: the download button is shown only when a handler is bound.
        /// </summary>
        [Parameter] public EventCallback DownloadReport { get; set; }
        /// <summary>
        /// Runs through EditForm's OnValidSubmit, so it is reached only after data-annotation
        /// validation of Filter passes.
        /// </summary>
        [Parameter] public EventCallback GetDataAsync { get; set; }
        #endregion


        /// <summary>
        /// Placed as the pivot's child content, so the parent decides the pivot's inner
        /// configuration.
        /// </summary>
        [Parameter] public RenderFragment PivotViewContent { get; set; }
        [Parameter] public IEnumerable<TItem> DataSource { get; set; }
        /// <summary>
        /// Must be true, alongside a non-null DataSource and not loading, for the pivot to render.
        /// </summary>
        [Parameter] public bool MostrarReports { get; set; }
        private bool _isLoading = false;
        private bool _soloIncidenciasButton = false;

        /// <summary>
        /// Only the Desde picker uses this limit; the Hasta picker has no DateRender handler.
        /// </summary>
        [Parameter] public DateTime MinDate { get; set; }

        /// <summary>
        /// Called by the Desde date picker for each day it draws. Days strictly earlier than
        /// MinDate become unselectable, comparing full DateTime values including any time part.
        /// </summary>
        private void OnDateRender(Radzen.DateRenderEventArgs args)
        {
            if (args.Date < MinDate)
            {
                args.Disabled = true;
            }
        }

        private bool QueryIsDisabled => !Filter.AllowQuery;
        /// <summary>
        /// With the parameter left true, the button is disabled when DataSource is null or has no
        /// elements. Any() enumerates the source, so a lazy sequence is evaluated here on each
        /// render.
        /// </summary>
        private bool DownloadIsDisabled
        {
            get
            {
                if (DownloadIsDisabledParam == false) return false;
                return DataSource == null || !DataSource.Any();
            }
        }
        private CultureInfo cultureInfo { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // Awaited before the component's initialization finishes; a render triggered while the
            // await is pending passes a null culture to both date pickers.
            cultureInfo = await LanguageService.GetcultureInfo();
        }
        private async Task TakeScreenshot()
        {
            // Calls a global JavaScript function named takeScreenshot that must be defined on the
            // page; a failure in the browser surfaces here as a JSException.
            await js.InvokeVoidAsync("takeScreenshot");
        }

        [Inject] private IJSRuntime js { get; set; }
        [Inject] private LanguageService LanguageService { get; set; }

        /// <summary>
        /// Passed to the pivot's Toolbar parameter, while ShowToolbar is set to false.
        /// </summary>
        public List<ToolbarItems> PivotToolbar = new List<ToolbarItems>()
        {
            ToolbarItems.Export,
            ToolbarItems.SubTotal,
            ToolbarItems.GrandTotal
        };

        /// <summary>
        /// Passed as the pivot's AggregateTypes, limiting the aggregations it offers to sum and
        /// count.
        /// </summary>
        public List<AggregateTypes> aggregateType = new List<AggregateTypes>() {
            AggregateTypes.Sum,
            AggregateTypes.Count
        };

        /// <summary>
        /// Sequence numbers are hand-written constants; Blazor's diff matches frames by them, so
        /// they must stay fixed for each call site and never be computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-3");
            builder.AddAttribute(2, "style", "margin-top: 0 !important;");
            builder.OpenComponent<EditForm>(3);
            builder.AddAttribute(4, "Model", Filter);
            // Wraps the parameterless GetDataAsync callback in the EditContext-typed callback
            // EditForm expects; the context argument is dropped.
            builder.AddAttribute(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, GetDataAsync));
            // The form's content ignores the EditContext and just returns RenderFilterForm as a
            // fragment.
            builder.AddAttribute(6, "ChildContent", (RenderFragment<EditContext>)(context => RenderFilterForm));
            builder.CloseComponent();
            builder.CloseElement();

            // The pivot is left out entirely during loading, which disposes and recreates it when
            // loading toggles.
            if (!IsLoading && DataSource != null && MostrarReports)
            {
                builder.OpenComponent<SfPivotView<TItem>>(123);
                builder.AddAttribute(124, "Height", "600");
                builder.AddAttribute(125, "ShowFieldList", true);
                builder.AddAttribute(126, "Target", "document");
                builder.AddAttribute(127, "AllowDeferLayoutUpdate", false);
                builder.AddAttribute(128, "ExportAllPages", false);
                builder.AddAttribute(129, "EnableVirtualization", true);
                builder.AddAttribute(130, "ShowToolbar", false);
                builder.AddAttribute(131, "Toolbar", PivotToolbar);
                builder.AddAttribute(132, "AllowNumberFormatting", true);
                builder.AddAttribute(133, "AllowConditionalFormatting", false);
                builder.AddAttribute(134, "AllowCalculatedField", false);
                builder.AddAttribute(135, "AllowPdfExport", true);
                builder.AddAttribute(136, "AllowExcelExport", true);
                builder.AddAttribute(137, "ShowGroupingBar", true);
                builder.AddAttribute(138, "AllowGrouping", true);
                builder.AddAttribute(139, "EnableValueSorting", true);
                builder.AddAttribute(140, "ShowTooltip", false);
                builder.AddAttribute(141, "AggregateTypes", aggregateType);
                // Nests the parent's PivotViewContent inside the pivot under its own sequence
                // number.
                builder.AddAttribute(142, "ChildContent", (RenderFragment)(pivot => pivot.AddContent(143, PivotViewContent)));
                builder.CloseComponent();
            }
        }

        private void RenderFilterForm(RenderTreeBuilder builder)
        {
            // Enables data-annotation validation of Filter, so OnValidSubmit fires only when
            // Filter passes its attribute checks.
            builder.OpenComponent<DataAnnotationsValidator>(7);
            builder.CloseComponent();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "row bt-3 filters-container");
            builder.AddAttribute(11, "style", "justify-content: space-between;");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex weak-center f-input-container");
            builder.AddAttribute(14, "style", "flex-direction: row;");

            // The Value, ValueChanged and ValueExpression trio is the manual form of two-way
            // binding. ValueExpression lets the EditForm identify Filter.customers for validation
            // messages.
            builder.OpenComponent<RadzenDropDown<IList<int>>>(15);
            builder.AddAttribute(16, "AllowClear", true);
            builder.AddAttribute(17, "AllowFiltering", true);
            builder.AddAttribute(18, "FilterCaseSensitivity", Radzen.FilterCaseSensitivity.CaseInsensitive);
            builder.AddAttribute(19, "Data", Clientes);
            builder.AddAttribute(20, "Multiple", true);
            builder.AddAttribute(21, "AllowSelectAll", true);
            builder.AddAttribute(22, "Placeholder", LanguageService.SOCIEDAD);
            builder.AddAttribute(23, "TextProperty", "Nombre");
            builder.AddAttribute(24, "ValueProperty", "Id");
            // Beyond two selected customers, the dropdown shows SelectedItemsText in place of the
            // individual names.
            builder.AddAttribute(25, "MaxSelectedLabels", 2);
            builder.AddAttribute(26, "SelectAllText", "Seleccionar todo");
            builder.AddAttribute(27, "SelectedItemsText", LanguageService.SOCIEDADES_SELECCIONADAS);
            builder.AddAttribute(28, "Style", "width: 300px; height: 36px;");
            builder.AddAttribute(29, "Value", Filter.customers);
            builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<IList<int>>(this, value => Filter.customers = value));
            builder.AddAttribute(31, "ValueExpression", (Expression<Func<IList<int>>>)(() => Filter.customers));
            builder.CloseComponent();

            // The employee filter is on by default; a parent hides it by passing false.
            if (ShowEmpleado)
            {
                builder.OpenComponent<RadzenTextBox>(32);
                builder.AddAttribute(33, "Placeholder", LanguageService.EMPLEADO + " ...");
                builder.AddAttribute(34, "Style", "margin-left: 8px;");
                builder.AddAttribute(35, "Value", Filter.Employee);
                builder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Filter.Employee = value));
                builder.AddAttribute(37, "ValueExpression", (Expression<Func<string>>)(() => Filter.Employee));
                builder.CloseComponent();
            }

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "rz-text-align-center d-flex align-items-center");
            builder.AddAttribute(40, "style", "margin-left: 8px; width:10rem");
            builder.OpenComponent<RadzenLabel>(41);
            builder.AddAttribute(42, "Text", LanguageService.DESDE);
            // Matches the picker's Name below, tying the label to that picker.
            builder.AddAttribute(43, "Component", "RadzenDatePicker");
            builder.AddAttribute(44, "Style", "margin-right: 8px; vertical-align: middle;");
            builder.CloseComponent();
            builder.OpenComponent<RadzenDatePicker<DateTime>>(46);
            builder.AddAttribute(47, "Name", "RadzenDatePicker");
            builder.AddAttribute(48, "ShowCalendarWeek", true);
            builder.AddAttribute(49, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(50, "Culture", cultureInfo);
            // Only this start-date picker blocks days before MinDate.
            builder.AddAttribute(51, "DateRender", new Action<Radzen.DateRenderEventArgs>(OnDateRender));
            builder.AddAttribute(52, "Value", Filter.Desde);
            builder.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => Filter.Desde = value));
            builder.AddAttribute(54, "ValueExpression", (Expression<Func<DateTime>>)(() => Filter.Desde));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "rz-text-align-center d-flex align-items-center");
            builder.AddAttribute(58, "style", "margin-left: 8px; width:10rem");
            builder.OpenComponent<RadzenLabel>(59);
            builder.AddAttribute(60, "Text", LanguageService.HASTA);
            // Matches the Name of the end-date picker that follows.
            builder.AddAttribute(61, "Component", "RadzenDatePickerBindValue");
            builder.AddAttribute(62, "Style", "margin-right: 8px; vertical-align: middle;");
            builder.CloseComponent();
            builder.OpenComponent<RadzenDatePicker<DateTime>>(64);
            builder.AddAttribute(65, "Name", "RadzenDatePickerBindValue");
            builder.AddAttribute(66, "ShowCalendarWeek", true);
            builder.AddAttribute(67, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(68, "Culture", cultureInfo);
            builder.AddAttribute(69, "Value", Filter.Hasta);
            builder.AddAttribute(70, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => Filter.Hasta = value));
            builder.AddAttribute(71, "ValueExpression", (Expression<Func<DateTime>>)(() => Filter.Hasta));
            builder.CloseComponent();
            builder.CloseElement();

            // The checkbox and its label are drawn only when the parent opts in.
            if (ShowSoloIncidenciasButton)
            {
                builder.OpenComponent<RadzenCheckBox<bool>>(72);
                builder.AddAttribute(73, "Name", "ckIncidencias");
                builder.AddAttribute(74, "Style", "margin-left: 8px; padding-top:22px");
                builder.AddAttribute(75, "Value", SoloIncidenciasButton);
                // Assigns through the property setter rather than the backing field, so a user
                // toggle also raises soloIncidenciasChanged.
                builder.AddAttribute(76, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => SoloIncidenciasButton = value));
                builder.AddAttribute(77, "ValueExpression", (Expression<Func<bool>>)(() => SoloIncidenciasButton));
                builder.CloseComponent();
                builder.OpenComponent<RadzenLabel>(79);
                builder.AddAttribute(80, "Text", LanguageService.SOLO_INCIDENCIAS);
                // Ties the label to the checkbox named ckIncidencias.
                builder.AddAttribute(81, "Component", "ckIncidencias");
                builder.AddAttribute(82, "Style", "margin-left: 8px; vertical-align: middle;");
                builder.CloseComponent();
            }

            if (Incidencias != null && Incidencias.Any())
            {
                builder.OpenComponent<RadzenDropDown<int>>(83);
                builder.AddAttribute(84, "AllowClear", true);
                builder.AddAttribute(85, "AllowFiltering", true);
                builder.AddAttribute(86, "FilterCaseSensitivity", Radzen.FilterCaseSensitivity.CaseInsensitive);
                builder.AddAttribute(87, "Data", Incidencias);
                builder.AddAttribute(88, "Placeholder", LanguageService.INCIDENCIAS);
                builder.AddAttribute(89, "TextProperty", "tipo");
                builder.AddAttribute(90, "ValueProperty", "id");
                builder.AddAttribute(91, "Style", "margin-left: 8px; width: 250px");
                // Bound to an int, so an empty selection cannot be held as null in
                // Filter.incidenceID.
                builder.AddAttribute(92, "Value", Filter.incidenceID);
                builder.AddAttribute(93, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Filter.incidenceID = value));
                builder.AddAttribute(94, "ValueExpression", (Expression<Func<int>>)(() => Filter.incidenceID));
                builder.CloseComponent();
            }

            // Closes the input row opened at sequence 12; the buttons group follows as a sibling
            // inside the filters container.
            builder.CloseElement();

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "d-flex justify-content-end buttons-container");
            builder.AddAttribute(98, "style", "gap: 1rem; align-items: flex-end;");

            builder.OpenComponent<RadzenButton>(99);
            // A submit button makes the click go through EditForm, so validation runs before
            // GetDataAsync.
            builder.AddAttribute(100, "type", "submit");
            builder.AddAttribute(101, "Disabled", QueryIsDisabled);
            builder.AddAttribute(102, "ButtonStyle", Radzen.ButtonStyle.Warning);
            builder.AddAttribute(103, "Text", LanguageService.CONSULTAR);
            builder.AddAttribute(104, "BusyText", LanguageService.CONSULTANDO);
            builder.AddAttribute(105, "Icon", "explore");
            // Uses the derived IsLoading, so the busy text appears only while customers are loaded
            // and the parent flag is set.
            builder.AddAttribute(106, "IsBusy", IsLoading);
            builder.AddAttribute(107, "Style", "background-color: var(--azul-claro);");
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(109);
            builder.AddAttribute(110, "Disabled", DownloadIsDisabled);
            builder.AddAttribute(111, "ButtonStyle", Radzen.ButtonStyle.Success);
            builder.AddAttribute(112, "Text", LanguageService.DESCARGAR);
            builder.AddAttribute(113, "BusyText", LanguageService.DESCARGANDO);
            builder.AddAttribute(114, "Icon", "download");
            builder.AddAttribute(115, "IsBusy", IsDownloading);
            // Invokes the parent's DownloadReport callback directly, discarding the mouse
            // arguments.
            builder.AddAttribute(116, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadReport));
            builder.AddAttribute(117, "Visible", DownloadReport.HasDelegate);
            builder.AddAttribute(118, "Style", "background-color: var(--verde);");
            builder.CloseComponent();

            if (CanScreenshot)
            {
                // A plain HTML button rather than a Radzen one, so it has no busy or disabled
                // state during the JavaScript call.
                builder.OpenElement(119, "button");
                builder.AddAttribute(120, "class", "btn-azul btn");
                builder.AddAttribute(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TakeScreenshot));
                builder.AddContent(122, LanguageService.TOMAR_CAPTURA);
                builder.CloseElement();
            }

            // These two closes end the buttons group and then the filters container opened at
            // sequence 9.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
