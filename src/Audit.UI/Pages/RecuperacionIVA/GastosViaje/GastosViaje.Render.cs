/*
 * Renders the GastosViaje page from code through BuildRenderTree. When Access is true it draws six
 * DxTabs pages. Each page pairs a Filters component, wired to a load callback and a download
 * callback, with DevExpress grids, DevExpress charts or a Syncfusion map. All of these are bound
 * to data collections held elsewhere on the partial class. When Access is false the page renders
 * RecupIvaNoContratado instead. Shared helpers wrap each grid, column, summary, tooltip, legend
 * and chart panel in its own render-tree region, so their local sequence numbers can restart at
 * zero. Expanded detail rows cache the selected row and its filtered children in fields between
 * renders.
 */
using Audit.Model;
using Audit.Model.DTOs;
using Audit.Model.DTOs.Dashboards;
using Audit.UI.Shared.Components;
using Audit.UI.Shared.Components.DxCustom;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using Syncfusion.Blazor.Maps;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

namespace Audit.UI.Pages.RecuperacionIVA.GastosViaje
{
    [Route("/recuperacion-iva/gastos-viaje")]
    public partial class GastosViaje : ComponentBase
    {
        /// <summary>
        /// Composite format used as a grid DisplayFormat. The custom pattern groups thousands,
        /// always shows two decimals and ends with a literal euro sign, using the current culture's
        /// separators. For example, 1234.5 renders as "1,234.50 €" under en-US and as "1.234,50 €"
        /// under es-ES.
        /// </summary>
        private const string EuroFormat = "{0:#,0.00 €}";
        /// <summary>
        /// Prints the stored number with two decimals and a literal percent sign. Unlike the "P"
        /// specifier it does not multiply by 100, so the data must already hold percentages. A
        /// value of 12.5 renders as "12.50 %", not "1,250.00 %".
        /// </summary>
        private const string PercentFormat = "{0:n2} %";
        /// <summary>
        /// Inline flex-row style shared by the sociedades, geografico, sector and documentacion
        /// containers. The PageStyles media query for widths up to 1600px overrides these
        /// containers by id with flex-direction column and !important, which stacks their panels
        /// vertically.
        /// </summary>
        private const string RowContainerStyle = "width: 100%;display: flex;flex-direction: row;gap: 1rem;";
        /// <summary>
        /// Applied to both branches of CountryCellTemplate, the remote flag image and the local
        /// globe image, so every country cell shows a 1.5rem rounded icon of the same size.
        /// </summary>
        private const string FlagStyle = "width: 1.5rem; height: 1.5rem;object-fit: cover; border-radius: 30px;";

        /// <summary>
        /// Passed as MinDate to every Filters component through AddFiltersParameters. It is static
        /// readonly rather than const because a DateTime value cannot be a C# constant.
        /// </summary>
        private static readonly DateTime FiltersMinDate = new DateTime(2008, 1, 1);

        /// <summary>
        /// Raw markup emitted only while GenericLoad is true. It is a fixed, full-viewport,
        /// semi-transparent layer at z-index 1000 that covers the tabs, with three .line dots
        /// centred inside a .load-3 box. The dot shapes and their staggered bounce animation come
        /// from the .line and .load-3 rules in PageStyles, which BuildRenderTree always emits
        /// before this overlay.
        /// </summary>
        private const string LoadingOverlay = "<div style=\"position: fixed; top: 0; left: 0; width: 100%; height: 100%; background-color: rgba(0, 0, 0, 0.2); z-index: 1000;\"><div style=\"position: absolute; top: 50%; left: 50%; transform: translate(-50%, -50%);\"><div class=\"load-3\"><div class=\"line\"></div>\r\n<div class=\"line\"></div>\r\n<div class=\"line\"></div></div></div></div>";

        /// <summary>
        /// Stylesheet injected as raw markup on every render, before the access check, so both the
        /// tabs and the fallback component receive it. Many rules target DevExpress and Radzen
        /// internal class names, or the element ids assigned in the tab builders below. Renaming an
        /// id such as sociedades-container or geografico-container therefore silently drops its
        /// layout rules. The final media query reflows the row layouts into columns on screens up
        /// to 1600px wide.
        /// </summary>
        private const string PageStyles = @"<style>
    .dx-chart-with-legend-container {
        display: flex;
        flex-direction: row !important;
    }

    .dx-chart-legend {
        height: 26rem;
        overflow: scroll;
    }

    .maindiv {
        margin-bottom: 2rem;
        height: 74vh;
        display: flex;
        flex-direction: column;
        gap: 1.1rem !important;
        margin-top: 1rem;
        justify-content: center;
    }

    .card-container {
        display: flex;
        gap: 0;
        justify-content: space-evenly;
        margin-top: 2rem;
    }

    .card-incidencia {
        border-radius: 12px;
        background-image: linear-gradient(to right, #001E30, #27475E);
        padding: 1rem 2rem 0 2rem;
        width: 26rem;
        max-height: 98px;
    }

    .card-incidencia * {
        color: white;
    }

    .card-incidencia h2 {
        font-size: 20px;
        font-weight: 600;
        margin: 0;
    }

    .card-incidencia p {
        color: white;
        font-size: 50px;
        font-weight: 300;
        margin-bottom: 0px;
        margin-top: -14px;
    }

    .card-incidencia span {
        font-size: 14px;
    }

    .title-section {
        background-color: #27475E;
        color: white;
        text-align: center;
        padding: 0.5rem;
    }

    .form-control {
        background-color: #1C3B51 !important;
        color: white !important;
    }

    #por-gasto .dx-chart {
        min-height: 18rem !important;
        min-width: 18rem !important;
        margin-top: 4rem;
    }

    #por-gasto .dx-chart-legend-icon {
        border-radius: 15px;
    }

    #por-gasto .dx-chart-legend-item {
        margin-bottom: 0 !important;
        padding: 0.5rem !important;
    }

    #por-gasto .dx-chart-legend {
        padding: 0;
    }

    .inc-empleados-container {
        min-width: 25%;
        height: 100%;
        border: 1px solid #27475E;
        border-radius: 10px;
        overflow: hidden;
    }

    .dx-chart {
        min-height: 0 !important;
    }

    .dx-chart-with-legend-container {
        display: flex;
        flex-direction: row !important;
        align-items: flex-start;
        height: 13rem !important;
    }

    .line {
        display: inline-block;
        width: 15px;
        height: 15px;
        border-radius: 15px;
        background-color: #4b9cdb;
    }

    .load-3 .line:nth-last-child(1) {
        animation: loadingC 0.6s 0.1s linear infinite;
    }

    .load-3 .line:nth-last-child(2) {
        animation: loadingC 0.6s 0.2s linear infinite;
    }

    .load-3 .line:nth-last-child(3) {
        animation: loadingC 0.6s 0.3s linear infinite;
    }

    @keyframes loadingC {
        0 {
            transform: translate(0, 0);
        }

        50% {
            transform: translate(0, 15px);
        }

        100% {
            transform: translate(0, 0);
        }
    }

    #table-pais thead {
        background-color: #27475E;
        color: white;
        text-align: center;
    }

    #table-pais thead th {
        padding: 0.5rem;
    }

    .dxbl-grid {
        border: none !important;
    }

    .dxbl-grid-header-row {
        background: #27475E !important;
        text-align: center;
    }

    .dxbl-grid-header {
        padding: 1rem 0 !important;
        font-size: 18px !important;
    }

    .dxbl-top-virtual-spacer-element {
        display: none !important;
    }

    #geografico-pais-container .dx-chart-root {
        width: 90% !important;
        padding-bottom: 3rem;
    }

    #por-categoria-gasto tr td:first-child {
        padding-left: 1rem !important;
    }

    #por-categoria-gasto-sociedad .dx-chart-legend {
        height: 160%;
        overflow: scroll;
    }

    #por-categoria-gasto-sociedad .dx-visibility-change-handler {
        height: 25rem !important;
        max-width: 27rem;
    }

    #por-categoria-gasto-sociedad .dx-chart-with-legend-container {
        height: 100% !important;
        justify-content: center !important;
        gap: 3rem;
        padding-top: 3rem;
    }

    #por-categoria-gasto-gasto .dx-visibility-change-handler {
        height: 35rem !important;
        max-height: 28rem !important;
    }

    #por-tipo-proveedor tr td:first-child {
        padding-left: 1rem !important;
    }

    .dxbl-grid-filter-menu-funnel-btn > .dxbl-image {
        display: inline-block;
        width: 1.3rem;
        height: 1.3rem;
        --svg: url(""data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 12 12'%3E%3Cpath fill='%23000' d='M1 2.5a.5.5 0 0 1 .5-.5h9a.5.5 0 0 1 0 1h-9a.5.5 0 0 1-.5-.5m2 3a.5.5 0 0 1 .5-.5h5a.5.5 0 0 1 0 1h-5a.5.5 0 0 1-.5-.5M5 8a.5.5 0 0 0 0 1h2a.5.5 0 0 0 0-1z'/%3E%3C/svg%3E"");
        background-color: currentColor;
        -webkit-mask-image: var(--svg);
        mask-image: var(--svg);
        -webkit-mask-repeat: no-repeat;
        mask-repeat: no-repeat;
        -webkit-mask-size: 100% 100%;
        mask-size: 100% 100%;
    }

    .alt-item > td {
        background-color: #F1F6F9 !important;
    }

    #incidencias .dx-chart-legend-items {
        min-width: 13rem !important;
    }

    #incidencia-por-sociedad .dx-chart-legend-items {
        min-width: 20rem !important;
    }

    .rz-data-grid-data {
        border: none !important;
        border-radius: 0;
    }

    .dxbl-grid-table .rz-variant-filled {
        padding: 0 0 0 1rem;
        background-color: #CBE3C8;
        border-radius: 0;
    }

    .rz-grid-table thead {
        display: none;
    }

    .filters-container {
        margin-top: 1rem !important;
    }

    .table-padding-left tr > td:first-child {
        padding-left: 1rem !important;
    }

    @media (max-width: 1600px) {

        #sociedades-container {
            flex-direction: column !important;
            overflow: hidden;
        }

        #sociedades-container > div {
            width: 100% !important;
        }

        #sociedades-container > div:first-child {
            height: 25rem !important;
        }

        #sociedades-container > div:nth-child(2) {
            min-height: 24rem !important;
        }

        #por-gasto .dx-chart {
            min-height: 10rem !important;
            margin-top: 0 !important;
        }

        #sociedades-container > div .dx-legend-outside {
            flex-direction: column !important;
            align-items: center !important;
        }

        #sociedades-container .dx-bottom {
            height: 8rem !important;
            width: auto !important;
            display: flex;
        }

        #incidencia-por-sociedad .dx-chart-legend-items {
            min-width: auto !important;
        }

        .maindiv {
            height: auto !important;
        }

        #geografico-container {
            flex-direction: column !important;
        }

        #geografico-container > div {
            width: 100% !important;
        }

        #por-gasto {
            min-width: auto !important;
        }

        #sector-container {
            flex-direction: column !important;
        }

        #sector-container > div {
            width: 100% !important;
            min-width: auto !important;
        }

        .mejora-container {
            min-width: auto !important;
        }

        #documentacion-container {
            flex-direction: column !important;
        }

        #documentacion-container > div {
            width: 100% !important;
            min-width: auto !important;
        }

        #evolucion-container {
            flex-direction: column !important;
        }

        #evolucion-container > div, .dxbl-grid {
            width: 100% !important;
            min-width: auto !important;
        }
    }
</style>";

        /// <summary>
        /// Static filter-menu template shared by every column built with rangeFilter set. It hands
        /// the DevExpress filter-menu context to FilterIntRange, which receives it as its
        /// FilterContext parameter.
        /// </summary>
        private static readonly RenderFragment<GridDataColumnFilterMenuTemplateContext> IntRangeFilterTemplate = context => builder =>
        {
            builder.OpenComponent<FilterIntRange>(0);
            builder.AddComponentParameter(1, "FilterContext", context);
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps DisplayText, the value after the column's DisplayFormat has been applied, in a
        /// bold element. On the PorcentajeRecuperado column, a value of 45.1 therefore appears as a
        /// bold "45.10 %".
        /// </summary>
        private static readonly RenderFragment<GridDataColumnCellDisplayTemplateContext> BoldCellTemplate = context => builder =>
        {
            builder.OpenElement(0, "b");
            builder.AddContent(1, context.DisplayText);
            builder.CloseElement();
        };

        /// <summary>
        /// Country cell for the geografico grid: an icon followed by the localized country name,
        /// laid out in a flex row.
        /// </summary>
        private static readonly RenderFragment<GridDataColumnCellDisplayTemplateContext> CountryCellTemplate = cellContext => builder =>
        {
            // The type pattern guards the cast: a row that is not a DashboardGeograficoDTO
            // produces an empty cell instead of an exception.
            if (cellContext.DataItem is DashboardGeograficoDTO item)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "style", "display: flex; flex-direction: row; align-items: center; gap: 1rem;");
                // Sequences 2–4 and 5 belong to mutually exclusive branches, so the renderer never
                // sees the same number twice within one cell. Any ISO other than "EA" builds a
                // remote flag path from the lowercased code, so "FR" requests fr.svg. "EA" falls
                // back to the bundled globe image.
                if (item.ISO != "EA")
                {
                    builder.OpenElement(2, "img");
                    builder.AddAttribute(3, "src", "https://cdnjs.cloudflare.com/ajax/libs/flag-icon-css/3.5.0/flags/4x3/" + item.ISO.ToLower() + ".svg");
                    builder.AddAttribute(4, "style", FlagStyle);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(5, "<img src=\"images/earth-globe.webp\" style=\"" + FlagStyle + "\">");
                }
                // The visible text is the Pais value passed through
                // LanguageService.GetLocalizedString, not the grid's DisplayText. Cell content and
                // sorting or filtering on the Pais field can therefore differ by language.
                builder.AddContent(6, LanguageService.GetLocalizedString(item.Pais));
                builder.CloseElement();
            }
        };

        /// <summary>
        /// Tooltip shared by the sector and documentacion bar charts. It shows the bar's argument
        /// in bold, then the localized CANTIDAD label and the value with no decimals. For example,
        /// 1234 shows as "1,234" under en-US.
        /// </summary>
        private static readonly RenderFragment<ChartTooltipData> CantidadTooltip = context => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin: 0.75rem");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "fw-bold");
            builder.AddContent(4, context.Point.Argument);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddContent(6, LanguageService.CANTIDAD);
            builder.AddContent(7, ": ");
            builder.AddContent(8, $"{context.Point.Value:N0}");
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Entry point for rendering. It emits the page title and styles first, then branches on
        /// Access. With access it draws the optional loading overlay and a wrapper holding the
        /// tabs, then returns early so the fallback component is not appended.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, LanguageService.GASTOS_VIAJE)));
            builder.CloseComponent();
            // Emitted at sequence 2 on every render, ahead of the overlay at sequence 3, so the
            // overlay's animation classes already exist when it appears.
            builder.AddMarkupContent(2, PageStyles);
            if (Access)
            {
                // While GenericLoad is true, the overlay is added and the tab wrapper below is
                // blurred. The tabs stay in the tree underneath, so their component state survives
                // the load.
                if (GenericLoad)
                {
                    builder.AddMarkupContent(3, LoadingOverlay);
                }
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "style", GenericLoad ? "filter: blur(2px);" : "");
                builder.OpenComponent<DxTabs>(6);
                // Each tab page is built through AddTabPage with its own region number from 0 to
                // 5, passing a method group as the page content. Reordering these calls changes
                // both the tab order and the region numbers, which Blazor then diffs as different
                // content.
                builder.AddAttribute(7, "ChildContent", (RenderFragment)(tabs =>
                {
                    AddTabPage(tabs, 0, LanguageService.EVOLUCION, BuildEvolucionTab);
                    AddTabPage(tabs, 1, LanguageService.SOCIEDADES, BuildSociedadesTab);
                    AddTabPage(tabs, 2, LanguageService.GEOGRAFICO, BuildGeograficoTab);
                    AddTabPage(tabs, 3, LanguageService.SECTOR, BuildSectorTab);
                    AddTabPage(tabs, 4, LanguageService.PENDIENTE_PROVEEDOR, BuildOpcionMejoraTab);
                    AddTabPage(tabs, 5, LanguageService.DOCUMENTACION, BuildDocumentacionTab);
                }));
                builder.CloseComponent();
                builder.CloseElement();
                // Returning here keeps RecupIvaNoContratado out of the tree for users with access.
                return;
            }
            // Rendered only when Access is false, in place of all the tabs.
            builder.OpenComponent<RecupIvaNoContratado>(8);
            builder.CloseComponent();
        }

        /// <summary>
        /// Evolucion tab. It has a full-width summary grid at 48% of the main height, and below it
        /// a 50% row holding a stacked bar chart at 70% width and a grid of remesa rows at 30%
        /// width.
        /// </summary>
        private void BuildEvolucionTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Filters<ChartDTO>>(0);
            // Download is disabled while the table is null or empty. This is the only tab that
            // passes canScreenshot, and it passes false. The other tabs leave it null, so Filters
            // keeps its own default.
            AddFiltersParameters(builder, LoadEvolucion, () => OnDownloadClick<TableEvolucionDTO>(DataTableEvolucion),
                DataTableEvolucion == null || !DataTableEvolucion.Any(), canScreenshot: false);
            builder.CloseComponent();
            // Numbering resumes at 20 because AddFiltersParameters uses sequences 1 to 10 inside
            // the Filters component opened at 0.
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "maindiv");
            // CustomSummaryEvolucion is needed because BuildEvolucionSummary declares a Custom
            // summary for PorcentajeRecuperado. The grid asks this handler for that total instead
            // of summing the column.
            AddGrid(builder, 22, DataTableEvolucion, "height: 48%;", BuildEvolucionColumns, BuildEvolucionSummary, CustomSummaryEvolucion);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "id", "evolucion-container");
            builder.AddAttribute(25, "style", "height:50%; display: flex; gap: 1rem");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "style", "width: 70%;");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "inc-empleados-container");
            builder.AddAttribute(30, "style", "width: 100%;");
            builder.OpenElement(31, "h2");
            builder.AddAttribute(32, "class", "title-section");
            builder.AddContent(33, LanguageService.RECU_IVA_EVOLUCION_TITULO1);
            builder.CloseElement();
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "style", "padding: 1rem; height: 87%;");
            builder.OpenComponent<DxChart<TableEvolucionDTO>>(36);
            builder.AddComponentParameter(37, "Data", DataTableEvolucion);
            builder.AddComponentParameter(38, "Rotated", false);
            builder.AddComponentParameter(39, "Palette", DashboardBase.PaletteGreen);
            builder.AddComponentParameter(40, "PaletteExtensionMode", ChartPaletteExtensionMode.Alternate);
            builder.AddComponentParameter(41, "Height", "96%");
            builder.AddComponentParameter(42, "Width", "100%");
            builder.AddComponentParameter(43, "class", "divinterno");
            builder.AddComponentParameter(44, "style", "border-width: 0px;");
            builder.AddAttribute(45, "ChildContent", (RenderFragment)BuildEvolucionChart);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // The remesa grid is a sibling of the chart's 70% column inside evolucion-container.
            // It has no custom summary or detail rows.
            AddGrid(builder, 46, DataTableRemesa, "height: 100%; width: 30%", BuildRemesaColumns, BuildRemesaSummary);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Column definitions for the Evolucion grid. Numeric columns get a range filter, and the
        /// currency columns use EuroFormat.
        /// </summary>
        private void BuildEvolucionColumns(RenderTreeBuilder builder)
        {
            // The plain "{0}" format prints the year as its raw value, for example 2023, rather
            // than with currency or percent formatting.
            AddColumn(builder, 0, "Año", LanguageService.AÑO, width: "80", alignment: GridTextAlignment.Center, displayFormat: "{0}");
            AddColumn(builder, 1, "NumGastos", LanguageService.NUM_GASTOS, width: "155", alignment: GridTextAlignment.Center, rangeFilter: true);
            AddColumn(builder, 2, "BaseImponible", LanguageService.BASE_IMPONIBLE, minWidth: 155, alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 3, "IvaTotal", LanguageService.IVA_TOTAL, width: "138", alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 4, "IvaRecuperable", LanguageService.IVA_RECUPERABLE, width: "196", alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 5, "IvaRecuperado", LanguageService.IVA_RECUPERADO, width: "205", alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
            // The only bold column: BoldCellTemplate renders the already formatted percentage, for
            // example "45.10 %".
            AddColumn(builder, 6, "PorcentajeRecuperado", LanguageService.PORCENTAJE_RECUPERADO, width: "178", alignment: GridTextAlignment.Center, displayFormat: PercentFormat, rangeFilter: true, cellTemplate: BoldCellTemplate);
            // Captions are built as a digit plus the localized MESES word, for example "3 "
            // followed by the translation. The same strings name the chart series in
            // BuildEvolucionChart, so the legend and tooltips match the grid headers.
            AddColumn(builder, 7, "TresMeses", "3 " + LanguageService.MESES, width: "123", alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 8, "SeisMeses", "6 " + LanguageService.MESES, width: "123", alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 9, "NueveMeses", "9 " + LanguageService.MESES, width: "123", alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 10, "Otros", LanguageService.OTROS, width: "106", alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
        }

        /// <summary>
        /// Footer totals for the Evolucion grid. Every numeric column is summed except
        /// PorcentajeRecuperado. Adding up per-year percentages would not give an overall rate, so
        /// that column's total is requested as Custom and filled by the grid's CustomSummary
        /// handler.
        /// </summary>
        private void BuildEvolucionSummary(RenderTreeBuilder builder)
        {
            AddSummary(builder, 0, GridSummaryItemType.Sum, "NumGastos");
            AddSummary(builder, 1, GridSummaryItemType.Sum, "BaseImponible");
            AddSummary(builder, 2, GridSummaryItemType.Sum, "IvaTotal");
            AddSummary(builder, 3, GridSummaryItemType.Sum, "IvaRecuperable");
            AddSummary(builder, 4, GridSummaryItemType.Sum, "IvaRecuperado");
            AddSummary(builder, 5, GridSummaryItemType.Custom, "PorcentajeRecuperado");
            AddSummary(builder, 6, GridSummaryItemType.Sum, "TresMeses");
            AddSummary(builder, 7, GridSummaryItemType.Sum, "SeisMeses");
            AddSummary(builder, 8, GridSummaryItemType.Sum, "NueveMeses");
            AddSummary(builder, 9, GridSummaryItemType.Sum, "Otros");
        }

        /// <summary>
        /// Stacked bar chart on DataTableEvolucion, with one bar per year. Three series are stacked
        /// on each bar: TresMeses, SeisMeses and NueveMeses. The Otros column appears in the grid
        /// but has no series here.
        /// </summary>
        private void BuildEvolucionChart(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxChartArgumentAxis>(0);
            // A tick interval of 1 labels every consecutive year on the integer argument axis.
            builder.AddComponentParameter(1, "TickInterval", (ChartAxisTickInterval)1d);
            builder.CloseComponent();
            AddMonthsSeries(builder, 2, "3 " + LanguageService.MESES, x => x.TresMeses);
            AddMonthsSeries(builder, 3, "6 " + LanguageService.MESES, x => x.SeisMeses);
            AddMonthsSeries(builder, 4, "9 " + LanguageService.MESES, x => x.NueveMeses);
            // Tooltip positioned inside the bar. It shows the series name in bold and the value
            // with no decimals followed by a euro sign with no space, for example "1,500€".
            AddTooltip(builder, 5, DevExpress.Blazor.RelativePosition.Inside, context => tooltip =>
            {
                tooltip.OpenElement(0, "div");
                tooltip.AddAttribute(1, "style", "margin: 0.75rem");
                tooltip.OpenElement(2, "div");
                tooltip.AddAttribute(3, "class", "fw-bold");
                tooltip.AddContent(4, context.Point.SeriesName);
                tooltip.CloseElement();
                tooltip.OpenElement(5, "div");
                tooltip.AddContent(6, $"{context.Point.Value:N0}");
                tooltip.AddMarkupContent(7, "€");
                tooltip.CloseElement();
                tooltip.CloseElement();
            });
            // The legend is hidden, so the grid column captions are the only key to the three
            // stacked colours.
            AddHiddenLegend(builder, 6);
        }

        /// <summary>
        /// Adds one stacked bar series keyed by Año, inside a region so its inner sequence numbers
        /// can restart at 0 for each of the three calls. BarWidth 100 lets the bars fill their
        /// slot, and MinBarHeight 5 keeps very small segments visible.
        /// </summary>
        private static void AddMonthsSeries(RenderTreeBuilder builder, int sequence, string name, Expression<Func<TableEvolucionDTO, decimal?>> valueField)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxChartStackedBarSeries<TableEvolucionDTO, int, decimal?>>(0);
            builder.AddComponentParameter(1, "BarWidth", (int?)100);
            builder.AddComponentParameter(2, "MinBarHeight", (int?)5);
            builder.AddComponentParameter(3, "ArgumentField", (Expression<Func<TableEvolucionDTO, int>>)(x => x.Año));
            builder.AddComponentParameter(4, "Name", name);
            builder.AddComponentParameter(5, "ValueField", valueField);
            // Rows that share a year are merged into one segment with Enumerable.Sum, which skips
            // nulls. Values of 100, null and 50 for the same year give a single 150 segment. A
            // year with only nulls gives 0.
            builder.AddComponentParameter(6, "SummaryMethod", new Func<IEnumerable<decimal?>, decimal?>(Enumerable.Sum));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Remesa grid columns. MesRemesaText is shown as text with no display format, and only
        /// IvaRemesado gets the currency format and a range filter.
        /// </summary>
        private void BuildRemesaColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, "AñoRemesa", LanguageService.AÑO_REMESA, minWidth: 126, alignment: GridTextAlignment.Center, displayFormat: "{0}");
            AddColumn(builder, 1, "MesRemesaText", LanguageService.MES_REMESA, minWidth: 126, alignment: GridTextAlignment.Center);
            AddColumn(builder, 2, "IvaRemesado", LanguageService.IVA_REMESADO, minWidth: 126, alignment: GridTextAlignment.Center, displayFormat: EuroFormat, rangeFilter: true);
        }

        /// <summary>
        /// A single footer total: the sum of IvaRemesado.
        /// </summary>
        private void BuildRemesaSummary(RenderTreeBuilder builder)
        {
            AddSummary(builder, 0, GridSummaryItemType.Sum, "IvaRemesado");
        }

        /// <summary>
        /// Sociedades tab. On the left is a grid with per-row detail, and on the right a donut
        /// chart. Both the grid and the download use DataTableSociedadesOrderIvaRecup, while the
        /// donut reads the separate DataTableSociedades collection, so the two panels can be
        /// ordered or filled differently.
        /// </summary>
        private void BuildSociedadesTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Filters<ChartDTO>>(0);
            AddFiltersParameters(builder, LoadSociedades, () => OnDownloadClick<TableIvaSociedadesDTO>(DataTableSociedadesOrderIvaRecup),
                DataTableSociedadesOrderIvaRecup == null || !DataTableSociedadesOrderIvaRecup.Any());
            builder.CloseComponent();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "maindiv justify-content-center");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "id", "sociedades-container");
            builder.AddAttribute(24, "style", RowContainerStyle);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "inc-empleados-container");
            builder.AddAttribute(27, "id", "por-gasto");
            builder.AddAttribute(28, "style", "width: 60%;height: 35rem;");
            // Passes both the custom summary handler, needed for the Custom PorcentajeRecuperado
            // total, and the detail template that expands a company row into its per-supplier-type
            // breakdown.
            AddGrid(builder, 29, DataTableSociedadesOrderIvaRecup, "height: 35rem;", BuildSociedadesColumns, BuildSociedadesSummary, CustomSummarySociedades, SociedadDetailTemplate);
            builder.CloseElement();
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "inc-empleados-container");
            builder.AddAttribute(32, "id", "por-gasto");
            builder.AddAttribute(33, "style", "width: 40%;");
            builder.OpenElement(34, "h2");
            builder.AddAttribute(35, "class", "title-section mb-0");
            builder.AddContent(36, LanguageService.RECU_IVA_SOCIEDADES_TITULO1);
            builder.CloseElement();
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "id", "incidencia-por-sociedad");
            builder.AddAttribute(39, "style", "padding: 1rem;height: 94%;");
            // Diameter 1 fills the available area, and InnerDiameter 0.5 cuts out half of it to
            // form a ring. The Blend mode extends PaletteChart with blended colours when there are
            // more slices than palette entries.
            builder.OpenComponent<DxPieChart<TableIvaSociedadesDTO>>(40);
            builder.AddComponentParameter(41, "Data", DataTableSociedades);
            builder.AddComponentParameter(42, "Diameter", (double?)1);
            builder.AddComponentParameter(43, "InnerDiameter", 0.5);
            builder.AddComponentParameter(44, "Palette", DashboardBase.PaletteChart);
            builder.AddComponentParameter(45, "PaletteExtensionMode", ChartPaletteExtensionMode.Blend);
            builder.AddAttribute(46, "ChildContent", (RenderFragment)BuildSociedadesPieChart);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sociedades grid columns. None sets an alignment, so DevExpress applies its default
        /// alignment by data type.
        /// </summary>
        private void BuildSociedadesColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, "Sociedad", LanguageService.SOCIEDAD, minWidth: 140);
            AddColumn(builder, 1, "IvaRecuperable", LanguageService.IVA_RECUPERABLE, width: "160", displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 2, "IvaRecuperado", LanguageService.IVA_RECUPERADO, width: "155", displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 3, "PorcentajeRecuperado", LanguageService.PORCENTAJE_RECUPERADO, width: "156", displayFormat: PercentFormat, rangeFilter: true);
            AddColumn(builder, 4, "IvaRemesado", LanguageService.IVA_REMESADO, width: "142", displayFormat: EuroFormat, rangeFilter: true);
        }

        /// <summary>
        /// Footer totals. As in the Evolucion grid, the percentage is declared Custom and filled by
        /// CustomSummarySociedades rather than summed.
        /// </summary>
        private void BuildSociedadesSummary(RenderTreeBuilder builder)
        {
            AddSummary(builder, 0, GridSummaryItemType.Sum, "IvaRecuperable");
            AddSummary(builder, 1, GridSummaryItemType.Sum, "IvaRecuperado");
            AddSummary(builder, 2, GridSummaryItemType.Custom, "PorcentajeRecuperado");
            AddSummary(builder, 3, GridSummaryItemType.Sum, "IvaRemesado");
        }

        /// <summary>
        /// This is a property, so every read creates a new template. The expensive part is guarded
        /// by the cached row. AddGrid sets AutoCollapseDetailRow, so at most one detail row is open
        /// at a time and a single cached row/list pair is enough.
        /// </summary>
        private RenderFragment<GridDetailRowTemplateContext> SociedadDetailTemplate => detailContext => builder =>
        {
            // The detail list is rebuilt only when the expanded item is a different object.
            // Re-renders of the same row reuse the existing list and the Radzen grid keeps its
            // data instance. After a reload with new row objects, the reference check fails and
            // the list is rebuilt.
            if (!ReferenceEquals(CurrentRowSociedad, detailContext.DataItem))
            {
                CurrentRowSociedad = detailContext.DataItem as TableIvaSociedadesDTO;
                // A linear scan of DataTableSociedadesDetail, keeping entries whose Sociedad
                // string equals the expanded row's Sociedad. For example, expanding the row for
                // company "A" keeps only the detail entries for "A".
                CurrentDetailsRowSociedad = DataTableSociedadesDetail.Where(x => x.Sociedad == CurrentRowSociedad.Sociedad).ToList();
            }
            // Money and percent columns render ApplyNumberFormat output with a suffix added here.
            // Through AddDetailColumn, passing a template also right-aligns those cells, while the
            // first column stays as plain text.
            AddDetailGrid(builder, CurrentDetailsRowSociedad, columns =>
            {
                AddDetailColumn<TableIvaSociedadesDTO>(columns, 0, "TipoProveedor", LanguageService.GASTO, "120px");
                AddDetailColumn<TableIvaSociedadesDTO>(columns, 1, "IvaRecuperable", LanguageService.IVA_RECUPERABLE, "110px",
                    context => cell => cell.AddContent(0, HelperService.ApplyNumberFormat(context.IvaRecuperable) + " €"));
                AddDetailColumn<TableIvaSociedadesDTO>(columns, 2, "IvaRecuperado", LanguageService.IVA_RECUPERADO, "110px",
                    context => cell => cell.AddContent(0, HelperService.ApplyNumberFormat(context.IvaRecuperado) + " €"));
                AddDetailColumn<TableIvaSociedadesDTO>(columns, 3, "PorcentajeRecuperado", LanguageService.PORCENTAJE_RECUPERADO, "110px",
                    context => cell => cell.AddContent(0, HelperService.ApplyNumberFormat(context.PorcentajeRecuperado) + " %"));
            });
        };

        /// <summary>
        /// Donut series that slices IvaRecuperado by Sociedad. Sum merges rows that share a company
        /// name into one slice and treats null amounts as 0. Slice labels are turned off, with a
        /// thousands format of one decimal kept on the label.
        /// </summary>
        private void BuildSociedadesPieChart(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxPieChartSeries<TableIvaSociedadesDTO, string, decimal?>>(0);
            builder.AddComponentParameter(1, "ValueField", (Expression<Func<TableIvaSociedadesDTO, decimal?>>)(group => group.IvaRecuperado));
            builder.AddComponentParameter(2, "ArgumentField", (Expression<Func<TableIvaSociedadesDTO, string>>)(group => group.Sociedad));
            builder.AddComponentParameter(3, "SummaryMethod", new Func<IEnumerable<decimal?>, decimal?>(Enumerable.Sum));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<DxChartSeriesLabel>(0);
                series.AddComponentParameter(1, "Visible", false);
                series.AddComponentParameter(2, "ValueFormat", ChartElementFormat.Thousands(1));
                series.AddAttribute(3, "ChildContent", (RenderFragment)(label =>
                {
                    label.OpenComponent<DxChartSeriesLabelConnector>(0);
                    label.AddComponentParameter(1, "Visible", true);
                    label.CloseComponent();
                }));
                series.CloseComponent();
            }));
            builder.CloseComponent();
            AddTooltip(builder, 5, DevExpress.Blazor.RelativePosition.Outside, context => tooltip =>
            {
                tooltip.OpenElement(0, "div");
                tooltip.AddAttribute(1, "style", "margin: 0.75rem");
                tooltip.OpenElement(2, "div");
                tooltip.AddAttribute(3, "class", "fw-bold");
                tooltip.AddContent(4, context.Point.Argument);
                tooltip.CloseElement();
                tooltip.OpenElement(5, "div");
                tooltip.OpenElement(6, "strong");
                tooltip.AddContent(7, LanguageService.IVA_RECUPERADO);
                tooltip.AddContent(8, ": ");
                tooltip.CloseElement();
                // A fixed es-ES culture is used whatever the current culture is, so 1234.5 always
                // shows as "1.234,50 €". The other tooltips on the page follow the current
                // culture.
                tooltip.AddContent(9, string.Format(new CultureInfo("es-ES"), "{0:N2}", context.Point.Value));
                tooltip.AddMarkupContent(10, " €");
                tooltip.CloseElement();
                tooltip.CloseElement();
            });
            // Vertical legend outside the donut, anchored bottom-left. The #por-categoria and
            // #sociedades-container rules in PageStyles resize it on narrow screens.
            builder.OpenComponent<DxChartLegend>(6);
            builder.AddComponentParameter(7, "HorizontalAlignment", DevExpress.Blazor.HorizontalAlignment.Left);
            builder.AddComponentParameter(8, "VerticalAlignment", DevExpress.Blazor.VerticalEdge.Bottom);
            builder.AddComponentParameter(9, "Position", DevExpress.Blazor.RelativePosition.Outside);
            builder.AddComponentParameter(10, "Orientation", DevExpress.Blazor.Orientation.Vertical);
            builder.CloseComponent();
        }

        /// <summary>
        /// Geografico tab. On the left, 40% wide with at least 580px, is a country grid with
        /// province detail rows. On the right, 60% wide, is a titled panel holding a scrollable
        /// Syncfusion world map.
        /// </summary>
        private void BuildGeograficoTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Filters<ChartDTO>>(0);
            AddFiltersParameters(builder, LoadGeografico, () => OnDownloadClick<DashboardGeograficoDTO>(geograficoDataPais),
                geograficoDataPais == null || !geograficoDataPais.Any());
            builder.CloseComponent();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "maindiv");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "id", "geografico-container");
            builder.AddAttribute(24, "style", RowContainerStyle);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "inc-empleados-container");
            builder.AddAttribute(27, "id", "por-gasto");
            builder.AddAttribute(28, "style", "width: 40%;min-width: 580px;height: 35rem;");
            // Named argument because there is no custom summary: every footer total in this grid
            // is a plain Sum.
            AddGrid(builder, 29, geograficoDataPais, "height: 35rem;", BuildGeograficoColumns, BuildGeograficoSummary, detailRowTemplate: GeograficoDetailTemplate);
            builder.CloseElement();
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "style", "height: 35rem; width: 60%;display: flex; gap: 1rem; flex-direction: column;");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "style", " width: 100%; height: 100%; border: 1px solid #27475E; border-radius: 10px; overflow: hidden;");
            builder.OpenElement(34, "h2");
            builder.AddAttribute(35, "class", "title-section mb-0");
            builder.AddContent(36, LanguageService.ANALISIS_GEOGRAFICO);
            builder.CloseElement();
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "style", "width: 100%; height: 90%; overflow: scroll;");
            // The N0 format makes numbers shown by the map have no decimals. The map fills its
            // 90%-height scroll box, and its content comes from BuildMap.
            builder.OpenComponent<SfMaps>(39);
            builder.AddComponentParameter(40, "Format", "N0");
            builder.AddComponentParameter(41, "Background", "transparent");
            builder.AddComponentParameter(42, "Height", "100%");
            builder.AddComponentParameter(43, "Width", "100%");
            builder.AddAttribute(44, "ChildContent", (RenderFragment)BuildMap);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The Pais column uses CountryCellTemplate, so it shows an icon and the localized name.
        /// The money columns are right-aligned and formatted with EuroFormat.
        /// </summary>
        private void BuildGeograficoColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, "Pais", LanguageService.PAIS, minWidth: 90, cellTemplate: CountryCellTemplate);
            AddColumn(builder, 1, "BaseImponible", LanguageService.BASE_IMPONIBLE, width: "141", alignment: GridTextAlignment.Right, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 2, "IvaRecuperable", LanguageService.IVA_RECUPERABLE, width: "158", alignment: GridTextAlignment.Right, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 3, "IvaRecuperado", LanguageService.IVA_RECUPERADO, width: "153", alignment: GridTextAlignment.Right, displayFormat: EuroFormat, rangeFilter: true);
        }

        private void BuildGeograficoSummary(RenderTreeBuilder builder)
        {
            AddSummary(builder, 0, GridSummaryItemType.Sum, "BaseImponible");
            AddSummary(builder, 1, GridSummaryItemType.Sum, "IvaRecuperable");
            AddSummary(builder, 2, GridSummaryItemType.Sum, "IvaRecuperado");
        }

        /// <summary>
        /// Same caching scheme as SociedadDetailTemplate. It keeps the last expanded country and
        /// the rows of geograficoDataRegion whose Pais equals that country's Pais. The list is
        /// rebuilt only when the expanded item changes by reference.
        /// </summary>
        private RenderFragment<GridDetailRowTemplateContext> GeograficoDetailTemplate => detailContext => builder =>
        {
            if (!ReferenceEquals(CurrentRowGeografico, detailContext.DataItem))
            {
                CurrentRowGeografico = detailContext.DataItem as DashboardGeograficoDTO;
                CurrentDetailsRowGeografico = geograficoDataRegion.Where(x => x.Pais == CurrentRowGeografico.Pais).ToList();
            }
            // The Provincia column is plain text, and the three amount columns are right-aligned
            // strings made of ApplyNumberFormat output and a " €" suffix.
            AddDetailGrid(builder, CurrentDetailsRowGeografico, columns =>
            {
                AddDetailColumn<DashboardGeograficoDTO>(columns, 0, "Provincia", LanguageService.PROVINCIA, "120px");
                AddDetailColumn<DashboardGeograficoDTO>(columns, 1, "BaseImponible", LanguageService.BASE_IMPONIBLE, "110px",
                    context => cell => cell.AddContent(0, HelperService.ApplyNumberFormat(context.BaseImponible) + " €"));
                AddDetailColumn<DashboardGeograficoDTO>(columns, 2, "IvaRecuperable", "Iva Recuperable", "110px",
                    context => cell => cell.AddContent(0, HelperService.ApplyNumberFormat(context.IvaRecuperable) + " €"));
                AddDetailColumn<DashboardGeograficoDTO>(columns, 3, "IvaRecuperado", "Iva Recuperado", "110px",
                    context => cell => cell.AddContent(0, HelperService.ApplyNumberFormat(context.IvaRecuperado) + " €"));
            });
        };

        /// <summary>
        /// Map configuration. It sets a transparent area, zoom controls and a single layer whose
        /// shapes come from a remote world-map JSON file. Countries are matched by the data's Name
        /// field against the shape's name property.
        /// </summary>
        private void BuildMap(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MapsAreaSettings>(0);
            builder.AddComponentParameter(1, "Background", "transparent");
            builder.CloseComponent();
            // Zooming is done with the mouse wheel and panning. Click, pinch and double-click zoom
            // are turned off, and the map starts at zoom factor 2.
            builder.OpenComponent<MapsZoomSettings>(2);
            builder.AddComponentParameter(3, "Enable", true);
            builder.AddComponentParameter(4, "EnablePanning", true);
            builder.AddComponentParameter(5, "ZoomOnClick", false);
            builder.AddComponentParameter(6, "PinchZooming", false);
            builder.AddComponentParameter(7, "MouseWheelZoom", true);
            builder.AddComponentParameter(8, "DoubleClickZoom", false);
            builder.AddComponentParameter(9, "ZoomFactor", 2d);
            builder.CloseComponent();
            builder.OpenComponent<MapsLayers>(10);
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(layers =>
            {
                layers.OpenComponent<MapsLayer<string>>(0);
                layers.AddComponentParameter(1, "ShapeData", new { dataOptions = "https://cdn.syncfusion.com/maps/map-data/world-map.json" });
                layers.AddComponentParameter(2, "ShapeDataPath", "Name");
                layers.AddComponentParameter(3, "ShapePropertyPath", new[] { "name" });
                layers.AddAttribute(4, "ChildContent", (RenderFragment)BuildMapLayer);
                layers.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Layer content: every country shape gets ShapeColor at full opacity, with a bubble layer
        /// drawn on top of it. The bubbles are bound to DataSourceMap and read each item's Value.
        /// </summary>
        private void BuildMapLayer(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MapsShapeSettings>(0);
            builder.AddComponentParameter(1, "Fill", ShapeColor);
            builder.AddComponentParameter(2, "Opacity", 1d);
            builder.CloseComponent();
            builder.OpenComponent<MapsBubbleSettings>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(settings =>
            {
                settings.OpenComponent<MapsBubble<BubbleDataSource>>(0);
                settings.AddComponentParameter(1, "Visible", true);
                settings.AddComponentParameter(2, "ValuePath", "Value");
                settings.AddComponentParameter(3, "Fill", BubbleColor);
                settings.AddComponentParameter(4, "MinRadius", 10d);
                settings.AddComponentParameter(5, "MaxRadius", 50d);
                settings.AddComponentParameter(6, "Opacity", 0.5);
                // The cast fits DataSourceMap to the parameter's IEnumerable<object> type. Bubble
                // radii are scaled by Value between MinRadius 10 and MaxRadius 50.
                // AnimationDuration 0 makes bubbles appear without the grow animation on each
                // re-render.
                settings.AddComponentParameter(7, "DataSource", (IEnumerable<object>)DataSourceMap);
                settings.AddComponentParameter(8, "AnimationDuration", 0d);
                settings.AddAttribute(9, "ChildContent", (RenderFragment)BuildMapBubble);
                settings.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Bubble look and interaction. Each bubble's tooltip shows its Name using TooltipFormat on
        /// a TooltipFill background with white text and a border. Bubbles get a BorderColor
        /// outline, and hovered bubbles are highlighted in BubbleColor at opacity 0.4.
        /// </summary>
        private void BuildMapBubble(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MapsBubbleTooltipSettings>(0);
            builder.AddComponentParameter(1, "Visible", true);
            builder.AddComponentParameter(2, "ValuePath", "Name");
            builder.AddComponentParameter(3, "Format", TooltipFormat);
            builder.AddComponentParameter(4, "Fill", TooltipFill);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MapsBubbleTooltipTextStyle>(0);
                tooltip.AddComponentParameter(1, "FontFamily", "Segoe UI");
                tooltip.AddComponentParameter(2, "Color", "white");
                tooltip.CloseComponent();
                tooltip.OpenComponent<MapsBubbleTooltipBorder>(3);
                tooltip.AddComponentParameter(4, "Color", "white");
                tooltip.AddComponentParameter(5, "Width", 1d);
                tooltip.AddComponentParameter(6, "Opacity", 0.5);
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<MapsBubbleBorder>(6);
            builder.AddComponentParameter(7, "Color", BorderColor);
            builder.AddComponentParameter(8, "Width", 1d);
            builder.AddComponentParameter(9, "Opacity", 0.5);
            builder.CloseComponent();
            builder.OpenComponent<MapsBubbleHighlightSettings>(10);
            builder.AddComponentParameter(11, "Enable", true);
            builder.AddComponentParameter(12, "Fill", BubbleColor);
            builder.AddComponentParameter(13, "Opacity", 0.4);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(highlight =>
            {
                highlight.OpenComponent<MapsBubbleHighlightBorder>(0);
                highlight.AddComponentParameter(1, "Color", BubbleColor);
                highlight.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sector tab. This is the only tab whose Filters is typed with TableSectorDTO instead of
        /// ChartDTO. It has a grid on the left and a horizontal bar chart panel on the right.
        /// </summary>
        private void BuildSectorTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Filters<TableSectorDTO>>(0);
            AddFiltersParameters(builder, LoadSector, () => OnDownloadClick<TableSectorDTO>(DataTableSector),
                DataTableSector == null || !DataTableSector.Any());
            builder.CloseComponent();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "maindiv table-padding-left");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "id", "sector-container");
            builder.AddAttribute(24, "style", RowContainerStyle);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "inc-empleados-container");
            builder.AddAttribute(27, "id", "por-proveedor-sociedad");
            builder.AddAttribute(28, "style", "width: 40%;min-width: 437px;height: 35rem;");
            // Grid bound to DataTableSector. The chart below reads DataTableSectorChart instead,
            // so the chart's bars need not match the grid's rows one to one.
            AddGrid(builder, 29, DataTableSector, "height: 100%;", BuildSectorColumns, BuildSectorSummary);
            builder.CloseElement();
            // Rotated true turns the bars horizontal, with one bar per sector Argument. Sum merges
            // repeated arguments, so two "X" rows with values 3 and 4 draw one bar of 7. The
            // series name never appears on screen because the legend is hidden and the shared
            // tooltip shows the argument and CANTIDAD.
            AddChartPanel(builder, 30, LanguageService.GASTOS_POR_SECTOR, chart =>
            {
                chart.OpenComponent<DxChart<TableSectorDTO>>(0);
                chart.AddComponentParameter(1, "Data", DataTableSectorChart);
                chart.AddComponentParameter(2, "Width", "100%");
                chart.AddComponentParameter(3, "Height", "100%");
                chart.AddComponentParameter(4, "Rotated", true);
                chart.AddComponentParameter(5, "Palette", DashboardBase.PaletteChart);
                chart.AddComponentParameter(6, "PaletteExtensionMode", ChartPaletteExtensionMode.Blend);
                chart.AddComponentParameter(7, "class", "divinterno");
                chart.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<DxChartBarSeries<TableSectorDTO, string, int?>>(0);
                    content.AddComponentParameter(1, "Name", "Incidencias");
                    content.AddComponentParameter(2, "BarWidth", (int?)15);
                    content.AddComponentParameter(3, "MinBarHeight", (int?)5);
                    content.AddComponentParameter(4, "ArgumentField", (Expression<Func<TableSectorDTO, string>>)(dgi => dgi.Argument));
                    content.AddComponentParameter(5, "ValueField", (Expression<Func<TableSectorDTO, int?>>)(dgi => dgi.Value));
                    content.AddComponentParameter(6, "SummaryMethod", new Func<IEnumerable<int?>, int?>(Enumerable.Sum));
                    content.CloseComponent();
                    AddTooltip(content, 7, DevExpress.Blazor.RelativePosition.Outside, CantidadTooltip);
                    AddHiddenLegend(content, 8);
                }));
                chart.CloseComponent();
            });
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sector grid columns read the generic Argument, Value and Amount fields. Value is the
        /// count shown under NUM_GASTOS, and Amount is the currency figure.
        /// </summary>
        private void BuildSectorColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, "Argument", LanguageService.SECTOR, minWidth: 125);
            AddColumn(builder, 1, "Value", LanguageService.NUM_GASTOS, width: "125", alignment: GridTextAlignment.Center, rangeFilter: true);
            AddColumn(builder, 2, "Amount", LanguageService.IMPORTE, width: "130", alignment: GridTextAlignment.Right, displayFormat: EuroFormat, rangeFilter: true);
        }

        /// <summary>
        /// Footer totals: the sum of the count column and the sum of the amount column.
        /// </summary>
        private void BuildSectorSummary(RenderTreeBuilder builder)
        {
            AddSummary(builder, 0, GridSummaryItemType.Sum, "Value");
            AddSummary(builder, 1, GridSummaryItemType.Sum, "Amount");
        }

        /// <summary>
        /// PENDIENTE_PROVEEDOR tab: a single full-width grid 42rem high, with no chart and no
        /// detail rows.
        /// </summary>
        private void BuildOpcionMejoraTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Filters<ChartDTO>>(0);
            AddFiltersParameters(builder, LoadOpcionMejora, () => OnDownloadClick<OpcionMejoraDTO>(DataTableOpcionMejora),
                DataTableOpcionMejora == null || !DataTableOpcionMejora.Any());
            builder.CloseComponent();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "maindiv table-padding-left");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "mejora-container inc-empleados-container");
            builder.AddAttribute(24, "id", "por-proveedor-sociedad");
            builder.AddAttribute(25, "style", "width: 100%;min-width: 437px;height: 42rem;");
            AddGrid(builder, 26, DataTableOpcionMejora, "height: 100%;", BuildOpcionMejoraColumns, BuildOpcionMejoraSummary);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Supplier name and tax id are plain text columns. The count is centred, and the three
        /// money columns are right-aligned in EuroFormat with range filters.
        /// </summary>
        private void BuildOpcionMejoraColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, "NombreProveedor", LanguageService.PROVEEDOR, minWidth: 154);
            AddColumn(builder, 1, "CifProveedor", LanguageService.CIF, width: "132");
            AddColumn(builder, 2, "NumGastos", LanguageService.NUM_GASTOS, width: "130", alignment: GridTextAlignment.Center, rangeFilter: true);
            AddColumn(builder, 3, "BaseImponible", LanguageService.BASE_IMPONIBLE, width: "156", alignment: GridTextAlignment.Right, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 4, "IvaTotal", LanguageService.IVA_TOTAL, width: "102", alignment: GridTextAlignment.Right, displayFormat: EuroFormat, rangeFilter: true);
            AddColumn(builder, 5, "IvaPendiente", LanguageService.IVA_PENDIENTE, width: "142", alignment: GridTextAlignment.Right, displayFormat: EuroFormat, rangeFilter: true);
        }

        private void BuildOpcionMejoraSummary(RenderTreeBuilder builder)
        {
            AddSummary(builder, 0, GridSummaryItemType.Sum, "NumGastos");
            AddSummary(builder, 1, GridSummaryItemType.Sum, "BaseImponible");
            AddSummary(builder, 2, GridSummaryItemType.Sum, "IvaTotal");
            AddSummary(builder, 3, GridSummaryItemType.Sum, "IvaPendiente");
        }

        /// <summary>
        /// Documentacion tab. It has a company grid on DataTableDocumentacion, which the download
        /// also uses, and a yearly bar chart on DataTableDocumentacionAño.
        /// </summary>
        private void BuildDocumentacionTab(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Filters<ChartDTO>>(0);
            AddFiltersParameters(builder, LoadDocumentacion, () => OnDownloadClick<TableIvaSociedadesDTO>(DataTableDocumentacion),
                DataTableDocumentacion == null || !DataTableDocumentacion.Any());
            builder.CloseComponent();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "maindiv table-padding-left");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "id", "documentacion-container");
            builder.AddAttribute(24, "style", RowContainerStyle);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "inc-empleados-container");
            builder.AddAttribute(27, "id", "por-proveedor-sociedad");
            builder.AddAttribute(28, "style", "width: 40%;min-width: 437px;height: 35rem;");
            AddGrid(builder, 29, DataTableDocumentacion, "height: 100%;", BuildDocumentacionColumns, BuildDocumentacionSummary);
            builder.CloseElement();
            // Vertical bars of NumGastos per Año, with a tick on every year. Sum merges rows that
            // share a year and skips null counts.
            AddChartPanel(builder, 30, LanguageService.GASTOS_POR_AÑO, chart =>
            {
                chart.OpenComponent<DxChart<TableEvolucionDTO>>(0);
                chart.AddComponentParameter(1, "Data", DataTableDocumentacionAño);
                chart.AddComponentParameter(2, "Width", "100%");
                chart.AddComponentParameter(3, "Height", "100%");
                chart.AddComponentParameter(4, "Rotated", false);
                chart.AddComponentParameter(5, "Palette", DashboardBase.PaletteChart);
                chart.AddComponentParameter(6, "PaletteExtensionMode", ChartPaletteExtensionMode.Blend);
                chart.AddComponentParameter(7, "class", "divinterno");
                chart.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<DxChartArgumentAxis>(0);
                    content.AddComponentParameter(1, "TickInterval", (ChartAxisTickInterval)1d);
                    content.CloseComponent();
                    content.OpenComponent<DxChartBarSeries<TableEvolucionDTO, int?, int?>>(2);
                    content.AddComponentParameter(3, "Name", "Incidencias");
                    content.AddComponentParameter(4, "BarWidth", (int?)100);
                    content.AddComponentParameter(5, "MinBarHeight", (int?)5);
                    content.AddComponentParameter(6, "ArgumentField", (Expression<Func<TableEvolucionDTO, int?>>)(dgi => dgi.Año));
                    content.AddComponentParameter(7, "ValueField", (Expression<Func<TableEvolucionDTO, int?>>)(dgi => dgi.NumGastos));
                    content.AddComponentParameter(8, "SummaryMethod", new Func<IEnumerable<int?>, int?>(Enumerable.Sum));
                    content.CloseComponent();
                    AddTooltip(content, 9, DevExpress.Blazor.RelativePosition.Outside, CantidadTooltip);
                    AddHiddenLegend(content, 10);
                }));
                chart.CloseComponent();
            });
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The Documentacion grid shows the documentation-specific fields, NumGastosDocumentacion
        /// and IvaRecuperableDocumentacion, under the generic NUM_GASTOS and IMPORTE captions.
        /// </summary>
        private void BuildDocumentacionColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, "Sociedad", LanguageService.SOCIEDAD, minWidth: 180);
            AddColumn(builder, 1, "NumGastosDocumentacion", LanguageService.NUM_GASTOS, width: "128", alignment: GridTextAlignment.Center, rangeFilter: true);
            AddColumn(builder, 2, "IvaRecuperableDocumentacion", LanguageService.IMPORTE, width: "124", alignment: GridTextAlignment.Right, displayFormat: EuroFormat, rangeFilter: true);
        }

        private void BuildDocumentacionSummary(RenderTreeBuilder builder)
        {
            AddSummary(builder, 0, GridSummaryItemType.Sum, "NumGastosDocumentacion");
            AddSummary(builder, 1, GridSummaryItemType.Sum, "IvaRecuperableDocumentacion");
        }

        /// <summary>
        /// Wraps one DxTabPage in a region keyed by the caller's sequence. The six tab pages
        /// therefore use the same inner numbers 0 to 2 without being confused in the diff.
        /// </summary>
        private static void AddTabPage(RenderTreeBuilder builder, int sequence, string text, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxTabPage>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Sets the Filters parameters shared by all tabs, using sequences 1 to 10. Callers must
        /// open the Filters component at 0 and continue from 20. The shared filter, Clientes, and
        /// the loading and downloading flags are passed on every render, so Filters shows their
        /// current values.
        /// </summary>
        private void AddFiltersParameters(RenderTreeBuilder builder, Func<Task> getData, Func<Task> downloadReport, bool downloadDisabled, bool? canScreenshot = null)
        {
            builder.AddComponentParameter(1, "Filter", filter);
            builder.AddComponentParameter(2, "Clientes", Clientes);
            builder.AddComponentParameter(3, "IsLoading", isLoading);
            builder.AddComponentParameter(4, "ShowEmpleado", false);
            builder.AddComponentParameter(5, "MinDate", FiltersMinDate);
            // Creating the callbacks with this page as receiver makes Blazor re-render the page
            // once the load or download task completes. The new data then reaches the grids and
            // charts without a manual refresh.
            builder.AddComponentParameter(6, "GetDataAsync", EventCallback.Factory.Create(this, getData));
            // CanScreenshot is set only when a value is given, so a null leaves the Filters
            // default in place. Its sequence number 7 stays reserved even when skipped, which
            // keeps the later numbers stable for diffing.
            if (canScreenshot.HasValue)
            {
                builder.AddComponentParameter(7, "CanScreenshot", canScreenshot.Value);
            }
            builder.AddComponentParameter(8, "DownloadReport", EventCallback.Factory.Create(this, downloadReport));
            builder.AddComponentParameter(9, "IsDownloading", isDownloading);
            builder.AddComponentParameter(10, "DownloadIsDisabledParam", downloadDisabled);
        }

        /// <summary>
        /// Builds a DxGrid with the page-wide settings: no grouping panel, plain paging with 100
        /// rows per page instead of virtual scrolling, always-visible filter buttons and the
        /// HelperService hooks for element and summary text. The custom summary handler and the
        /// detail-row template are attached only when supplied.
        /// </summary>
        private void AddGrid(RenderTreeBuilder builder, int sequence, object data, string style, RenderFragment columns, RenderFragment totalSummary,
            Action<GridCustomSummaryEventArgs> customSummary = null, RenderFragment<GridDetailRowTemplateContext> detailRowTemplate = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGrid>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "ShowGroupPanel", false);
            builder.AddComponentParameter(3, "AutoExpandAllGroupRows", true);
            builder.AddComponentParameter(4, "KeyboardNavigationEnabled", true);
            builder.AddComponentParameter(5, "VirtualScrollingEnabled", false);
            // Opening one detail row closes the other, which is what lets each detail template
            // cache a single selected row.
            builder.AddComponentParameter(6, "AutoCollapseDetailRow", true);
            builder.AddComponentParameter(7, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
            builder.AddComponentParameter(8, "FilterMenuButtonDisplayMode", GridFilterMenuButtonDisplayMode.Always);
            builder.AddComponentParameter(9, "PageSize", 100);
            builder.AddComponentParameter(10, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(HelperService.Grid_CustomizeElement));
            builder.AddComponentParameter(11, "CustomizeSummaryDisplayText", new Action<GridCustomizeSummaryDisplayTextEventArgs>(HelperService.OnSummaryDisplayText));
            // The handler is attached only when the caller's summaries include a Custom item. In
            // this file that applies to the Evolucion and Sociedades grids, which both total
            // PorcentajeRecuperado that way.
            if (customSummary != null)
            {
                builder.AddComponentParameter(12, "CustomSummary", customSummary);
            }
            builder.AddComponentParameter(13, "style", style);
            builder.AddAttribute(14, "Columns", columns);
            builder.AddAttribute(15, "TotalSummary", totalSummary);
            if (detailRowTemplate != null)
            {
                builder.AddAttribute(16, "DetailRowTemplate", detailRowTemplate);
            }
            // Every grid built here writes itself into the single Grid field, so the field holds
            // whichever grid's capture ran last. On the Evolucion tab, for example, the remesa
            // grid is captured after the main grid.
            builder.AddComponentReferenceCapture(17, value => Grid = (DxGrid)value);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds one DxGridDataColumn. Each optional setting is sent only when the caller provides
        /// it, so DevExpress defaults apply otherwise. Each setting keeps its own fixed sequence
        /// number whether or not it is emitted.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string width = null, int? minWidth = null,
            GridTextAlignment? alignment = null, string displayFormat = null, bool rangeFilter = false,
            RenderFragment<GridDataColumnCellDisplayTemplateContext> cellTemplate = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddComponentParameter(1, "FieldName", fieldName);
            builder.AddComponentParameter(2, "Caption", caption);
            if (alignment.HasValue)
            {
                builder.AddComponentParameter(3, "TextAlignment", alignment.Value);
            }
            if (displayFormat != null)
            {
                builder.AddComponentParameter(4, "DisplayFormat", displayFormat);
            }
            if (width != null)
            {
                builder.AddComponentParameter(5, "Width", width);
            }
            if (minWidth.HasValue)
            {
                builder.AddComponentParameter(6, "MinWidth", minWidth.Value);
            }
            if (cellTemplate != null)
            {
                builder.AddAttribute(7, "CellDisplayTemplate", cellTemplate);
            }
            // rangeFilter replaces the built-in filter menu with IntRangeFilterTemplate. The
            // column's numeric filtering is then handled by FilterIntRange.
            if (rangeFilter)
            {
                builder.AddAttribute(8, "FilterMenuTemplate", IntRangeFilterTemplate);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds one footer summary for a field. Sum makes the grid add the column, while Custom
        /// defers to the CustomSummary handler passed to AddGrid.
        /// </summary>
        private static void AddSummary(RenderTreeBuilder builder, int sequence, GridSummaryItemType summaryType, string fieldName)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridSummaryItem>(0);
            builder.AddComponentParameter(1, "SummaryType", summaryType);
            builder.AddComponentParameter(2, "FieldName", fieldName);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Detail rows use a Radzen grid inside a card, not a nested DxGrid. The Radzen grid has
        /// simple filter menus combined with OR and case-insensitive matching, plus resizable
        /// columns. Its 300px default column width is overridden by each AddDetailColumn width.
        /// </summary>
        private static void AddDetailGrid<TItem>(RenderTreeBuilder builder, IEnumerable<TItem> data, RenderFragment columns)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "Style", "margin-bottom:20px");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenDataGrid<TItem>>(0);
                card.AddComponentParameter(1, "FilterMode", Radzen.FilterMode.SimpleWithMenu);
                card.AddComponentParameter(2, "AllowColumnResize", true);
                card.AddComponentParameter(3, "HideGroupedColumn", true);
                card.AddComponentParameter(4, "Data", data);
                card.AddComponentParameter(5, "ColumnWidth", "300px");
                card.AddComponentParameter(6, "LogicalFilterOperator", Radzen.LogicalFilterOperator.Or);
                card.AddComponentParameter(7, "FilterCaseSensitivity", Radzen.FilterCaseSensitivity.CaseInsensitive);
                card.AddAttribute(8, "Columns", columns);
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one Radzen column bound by property name. When a template is given, the column is
        /// also right-aligned, because every templated column here shows a formatted amount or
        /// percentage.
        /// </summary>
        private static void AddDetailColumn<TItem>(RenderTreeBuilder builder, int sequence, string property, string title, string width, RenderFragment<TItem> template = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenDataGridColumn<TItem>>(0);
            builder.AddComponentParameter(1, "Property", property);
            builder.AddComponentParameter(2, "Title", title);
            builder.AddComponentParameter(3, "Width", width);
            if (template != null)
            {
                builder.AddComponentParameter(4, "TextAlign", Radzen.TextAlign.Right);
                builder.AddComponentParameter(5, "Template", template);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Titled panel 60% wide that holds a chart fragment. It is the right-hand half of the
        /// sector and documentacion rows, next to a 40% grid. The inner body takes 87% of the panel
        /// height, leaving room for the title.
        /// </summary>
        private static void AddChartPanel(RenderTreeBuilder builder, int sequence, string title, RenderFragment chart)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "width: 60%;");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "inc-empleados-container");
            builder.AddAttribute(4, "style", "width: 100%;");
            builder.OpenElement(5, "h2");
            builder.AddAttribute(6, "class", "title-section");
            builder.AddContent(7, title);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "padding: 1rem; height: 87%;");
            builder.AddContent(10, chart);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Enables a chart tooltip at the given position with custom content. It is wrapped in a
        /// region so callers can place it at any sequence inside their chart content.
        /// </summary>
        private static void AddTooltip(RenderTreeBuilder builder, int sequence, DevExpress.Blazor.RelativePosition position, RenderFragment<ChartTooltipData> content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxChartTooltip>(0);
            builder.AddComponentParameter(1, "Enabled", true);
            builder.AddComponentParameter(2, "Position", position);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds a legend component with Visible false. Each chart in this file that uses it shows
        /// no legend; the bar charts rely on tooltips instead.
        /// </summary>
        private static void AddHiddenLegend(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxChartLegend>(0);
            builder.AddComponentParameter(1, "Visible", false);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }

}
