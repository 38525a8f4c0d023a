/*
 * Builds the audit analytics dashboard in code with a RenderTreeBuilder. It renders a page title,
 * then either the AuditNoContratado notice when Access is false or a DxTabs with eight tab pages.
 * AddTab gives every page the same Filters<ChartDTO> bar, bound to the shared filter, client list
 * and loading flag, whose GetDataAsync callback runs that tab's loader; the tab's own Build method
 * follows it. Each Build method reads the dashboard's fields and composes them from AddFigures,
 * AddSection, BarChart, PieChart, DataGrid and DetailList. Grids with a detail row keep the
 * expanded row and its filtered detail list in paired CurrentRow and CurrentDetailsRow fields, so
 * the filtering runs again only when the template gets a different row object.
 */
using System.Linq.Expressions;
using Audit.Model.DTOs.Dashboards;
using Audit.UI.Shared.Components;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen.Blazor;
using Syncfusion.Blazor.Maps;

namespace Audit.UI.Pages.Audit_Analytics
{
    /// <summary>The view of the audit dashboard: a tab per loader, each with its filters bar, figures, grids and charts.</summary>
    public partial class Index
    {
        /// <summary>
        /// Display format for the amount columns of the grids: group separators, two decimals and a
        /// trailing euro sign, with separators taken from the current culture. Figures and detail
        /// lines use Money instead.
        /// </summary>
        private const string EuroFormat = "{0:#,0.00 €}";
        /// <summary>
        /// Passed as MinDate to the Filters component of every tab, so all eight tabs share the
        /// same lower date bound.
        /// </summary>
        private static readonly DateTime FiltersMinDate = new DateTime(2008, 1, 1);

        /// <summary>
        /// Sequence numbers are literals fixed per call site, which Blazor's diffing relies on to
        /// match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, LanguageService.AUDIT_ANALYTICS)));
            builder.CloseComponent();

            // Without access, the page title is the only other output. The early return leaves out
            // the tab container and its filters entirely, so no loader can be triggered from this
            // page.
            if (!Access)
            {
                builder.OpenComponent<AuditNoContratado>(2);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(3, "div");
            // While GenericLoad is true, the whole tab container is blurred by 2px. Otherwise the
            // style attribute is an empty string.
            builder.AddAttribute(4, "style", GenericLoad ? "filter: blur(2px);" : "");
            builder.OpenComponent<DxTabs>(5);
            // The eight tabs use sequences 0 to 7. Each AddTab call wraps its content in its own
            // region, so the numbering inside AddTab can restart at 0 for every tab without
            // clashing.
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(tabs =>
            {
                AddTab(tabs, 0, LanguageService.INCIDENCIAS, LoadIncidencias, BuildIncidencias);
                AddTab(tabs, 1, LanguageService.IMPACTO_ECONOMICO, LoadImpactoEconomico, BuildImpacto);
                AddTab(tabs, 2, LanguageService.EMPLEADO, LoadEmpleado, BuildEmpleado);
                AddTab(tabs, 3, LanguageService.GEOGRAFICO, LoadGeografico, BuildGeografico);
                AddTab(tabs, 4, LanguageService.CATEGORIA_GASTO, LoadCategoria, BuildCategoria);
                AddTab(tabs, 5, LanguageService.SECTOR, LoadSector, BuildSector);
                AddTab(tabs, 6, LanguageService.SOCIEDADES, LoadSociedad, BuildSociedad);
                AddTab(tabs, 7, LanguageService.VOLUMEN, LoadVolumen, BuildVolumen);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// The content argument is a method group such as BuildIncidencias converted to a
        /// RenderFragment, and it is rendered inside a div with class maindiv below the filters.
        /// ShowEmpleado is false on every tab. GetDataAsync is an EventCallback created on this
        /// component, so once the loader's task completes Blazor re-renders this page with the new
        /// field values.
        /// </summary>
        private void AddTab(RenderTreeBuilder builder, int sequence, string text, Func<Task> load, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxTabPage>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<Filters<ChartDTO>>(0);
                page.AddComponentParameter(1, "Filter", filter);
                page.AddComponentParameter(2, "Clientes", Clientes);
                page.AddComponentParameter(3, "IsLoading", isLoading);
                page.AddComponentParameter(4, "ShowEmpleado", false);
                page.AddComponentParameter(5, "MinDate", FiltersMinDate);
                page.AddComponentParameter(6, "GetDataAsync", EventCallback.Factory.Create(this, load));
                page.CloseComponent();
                page.OpenElement(7, "div");
                page.AddAttribute(8, "class", "maindiv");
                page.AddContent(9, content);
                page.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // Figures: a labelled value each.
        private static void AddFigures(RenderTreeBuilder builder, int sequence, params (string Label, object Value)[] figures)
        {
            // Each figure becomes a div holding a span label and a bold value. A value that is a
            // decimal goes through Money, which adds the number format and the euro sign. Ints and
            // strings are added as they are, and a null value renders as empty text.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dashboard-figures");
            // The loop reuses sequences 2 to 7 for every figure, which Blazor allows for repeated
            // content; figures are then matched by position when the component re-renders.
            foreach (var (label, value) in figures)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "dashboard-figure");
                builder.OpenElement(4, "span");
                builder.AddContent(5, label);
                builder.CloseElement();
                builder.OpenElement(6, "b");
                builder.AddContent(7, value is decimal amount ? Money(amount) : value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// A titled section: an h2 with class title-section followed by the content fragment. The
        /// region lets callers number their sections 1, 2, 3 whatever sequences the content uses
        /// inside.
        /// </summary>
        private static void AddSection(RenderTreeBuilder builder, int sequence, string title, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "dashboard-section");
            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class", "title-section");
            builder.AddContent(4, title);
            builder.CloseElement();
            builder.AddContent(5, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment for a rotated (horizontal) DxChart with one bar series, using the two
        /// expressions as its argument and value fields. With Enumerable.Sum as SummaryMethod,
        /// points that share an argument are merged into one bar, and null values are skipped: rows
        /// Hotel 3, Hotel 4 and Hotel null give one Hotel bar of 7.
        /// </summary>
        private static RenderFragment BarChart<T>(IEnumerable<T> data, string name, Expression<Func<T, string>> argument, Expression<Func<T, decimal?>> value) => builder =>
        {
            builder.OpenComponent<DxChart<T>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Rotated", true);
            builder.AddComponentParameter(3, "Palette", DashboardBase.PaletteChart);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<DxChartBarSeries<T, string, decimal?>>(0);
                series.AddComponentParameter(1, "Name", name);
                series.AddComponentParameter(2, "ArgumentField", argument);
                series.AddComponentParameter(3, "ValueField", value);
                series.AddComponentParameter(4, "SummaryMethod", new Func<IEnumerable<decimal?>, decimal?>(Enumerable.Sum));
                series.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Like BarChart, but draws a pie over ChartDTO rows whose slices always follow Argument.
        /// The caller chooses whether slice size comes from the count (Value) or the amount
        /// (Amount), and equal arguments are summed into one slice.
        /// </summary>
        private static RenderFragment PieChart(IEnumerable<ChartDTO> data, Expression<Func<ChartDTO, decimal?>> value) => builder =>
        {
            builder.OpenComponent<DxPieChart<ChartDTO>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Palette", DashboardBase.PaletteChart);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<DxPieChartSeries<ChartDTO, string, decimal?>>(0);
                series.AddComponentParameter(1, "ArgumentField", (Expression<Func<ChartDTO, string>>)(x => x.Argument));
                series.AddComponentParameter(2, "ValueField", value);
                series.AddComponentParameter(3, "SummaryMethod", new Func<IEnumerable<decimal?>, decimal?>(Enumerable.Sum));
                series.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Builds a DxGrid with 10 rows per page and one column per tuple, in order. Data is typed
        /// object so it can take the differently typed lists of the tabs. A null Format leaves the
        /// grid's default display for that column. AutoCollapseDetailRow closes the previously open
        /// detail row when another is expanded, so only one detail row shows at a time, matching
        /// the single cached row that each caller keeps.
        /// </summary>
        private RenderFragment DataGrid(object data, RenderFragment<GridDetailRowTemplateContext> detail, params (string Field, string Caption, string Format)[] columns) => builder =>
        {
            builder.OpenComponent<DxGrid>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "PageSize", 10);
            builder.AddComponentParameter(3, "AutoCollapseDetailRow", true);
            builder.AddComponentParameter(4, "CustomizeElement", new Action<GridCustomizeElementEventArgs>(HelperService.Grid_CustomizeElement));
            builder.AddComponentParameter(5, "CustomizeSummaryDisplayText", new Action<GridCustomizeSummaryDisplayTextEventArgs>(HelperService.OnSummaryDisplayText));
            builder.AddAttribute(6, "Columns", (RenderFragment)(cols =>
            {
                foreach (var (field, caption, format) in columns)
                {
                    cols.OpenComponent<DxGridDataColumn>(0);
                    // Keying each column by its field name lets Blazor match columns by identity
                    // rather than by position across renders.
                    cols.SetKey(field);
                    cols.AddComponentParameter(1, "FieldName", field);
                    cols.AddComponentParameter(2, "Caption", caption);
                    if (format != null) cols.AddComponentParameter(3, "DisplayFormat", format);
                    cols.CloseComponent();
                }
            }));
            builder.AddAttribute(7, "TotalSummary", (RenderFragment)(summary =>
            {
                // Skip(1) leaves the first column out of the totals, so the label column
                // (Argument, Pais, Sociedad and so on) gets no summary and every later column gets
                // a Sum.
                foreach (var (field, _, format) in columns.Skip(1))
                {
                    summary.OpenComponent<DxGridSummaryItem>(0);
                    summary.SetKey(field);
                    summary.AddComponentParameter(1, "FieldName", field);
                    summary.AddComponentParameter(2, "SummaryType", GridSummaryItemType.Sum);
                    summary.CloseComponent();
                }
            }));
            // The detail template is attached only when the caller supplies one; the volume grid
            // passes null and so has no expandable rows.
            if (detail != null) builder.AddAttribute(8, "DetailRowTemplate", detail);
            builder.CloseComponent();
        };

        /// <summary>
        /// Renders a plain ul with one li per row, using the caller's text formatter. A null row
        /// list gives an empty ul rather than an exception.
        /// </summary>
        private static RenderFragment DetailList<T>(IEnumerable<T> rows, Func<T, string> text) => builder =>
        {
            builder.OpenElement(0, "ul");
            foreach (var row in rows ?? Enumerable.Empty<T>())
            {
                builder.OpenElement(1, "li");
                builder.AddContent(2, text(row));
                builder.CloseElement();
            }
            builder.CloseElement();
        };

        /// <summary>
        /// Formats an amount with HelperService.ApplyNumberFormat and appends " €". Figures and
        /// detail lines use it, while grid columns use EuroFormat instead.
        /// </summary>
        private static string Money(decimal? amount) => HelperService.ApplyNumberFormat(amount) + " €";

        /// <summary>
        /// The ?? 0 fallbacks show zeros instead of blanks while the counts are null. The bar chart
        /// sums Value for each Argument, and the pie sizes its slices by Value as well.
        /// </summary>
        private void BuildIncidencias(RenderTreeBuilder builder)
        {
            AddFigures(builder, 0, (LanguageService.EMPLEADOS_CON_INCIDENCIAS, totalEmpleados ?? 0),
                (LanguageService.INCIDENCIAS_DETECTADAS, totalIncidencias ?? 0), (LanguageService.DOCUMENTOS_ANALIZADOS, totalDocumentos));
            AddSection(builder, 1, LanguageService.AUDIT_TITULO_SECCION1,
                BarChart(IncidenciaPorGasto ?? Enumerable.Empty<ChartDTO>(), LanguageService.INCIDENCIAS, x => x.Argument, x => x.Value));
            AddSection(builder, 2, LanguageService.AUDIT_TITULO_SECCION2, PieChart(DocsPorIncidencia ?? Enumerable.Empty<ChartDTO>(), x => x.Value));
        }

        /// <summary>
        /// The total impact is the sum of Amount over ImpactoPorIncidencia, or 0 when the list is
        /// null. Because Sum skips nulls, amounts 100, null and 50 give 150. The grid shows count
        /// and amount per incidence, and the amount column uses EuroFormat.
        /// </summary>
        private void BuildImpacto(RenderTreeBuilder builder)
        {
            AddFigures(builder, 0, (LanguageService.IMPACTO_ECONOMICO_TOTAL, ImpactoPorIncidencia?.Sum(x => x.Amount) ?? 0m),
                (LanguageService.INCIDENCIA_MAYOR_IMPACTO, IncidenciaMayorImpacto));
            AddSection(builder, 1, LanguageService.IMPACTO_ECONOMICO_POR_INCIDENCIA, DataGrid(ImpactoPorIncidencia,
                context => detail =>
                {
                    // Only a newly expanded row triggers filtering: TableImpactoData is filtered
                    // by that row's Argument and the list is cached. Re-rendering the same row
                    // reuses CurrentDetailsRowIncidenciaImpacto, and each match is listed as "Aux:
                    // amount".
                    if (!ReferenceEquals(CurrentRowIncidenciaImpacto, context.DataItem))
                    {
                        CurrentRowIncidenciaImpacto = context.DataItem as ChartDTO;
                        CurrentDetailsRowIncidenciaImpacto = TableImpactoData.Where(x => x.Argument == CurrentRowIncidenciaImpacto.Argument).ToList();
                    }
                    detail.AddContent(0, DetailList(CurrentDetailsRowIncidenciaImpacto, x => $"{x.Aux}: {Money(x.Amount)}"));
                },
                ("Argument", LanguageService.INCIDENCIA, null), ("Value", LanguageService.INCIDENCIAS, null), ("Amount", LanguageService.IMPACTO_ECONOMICO, EuroFormat)));
        }

        /// <summary>
        /// Each figure shows only the Argument of a precomputed top row, and stays blank while that
        /// row is null. The three sections are bar charts that sum Value for each Argument of their
        /// own lists.
        /// </summary>
        private void BuildEmpleado(RenderTreeBuilder builder)
        {
            AddFigures(builder, 0, (LanguageService.EMPLEADO_MAS_INCIDENCIAS, EmpleadoDataMasIncidencias?.Argument),
                (LanguageService.EMPLEADO_MAS_GASTOS_REPORTADOS, EmpleadoDataMasGastos?.Argument),
                (LanguageService.EMPLEADO_MAYOR_IMPORTE_REPORTADO, EmpleadoDataMayorImporte?.Argument));
            AddSection(builder, 1, LanguageService.INCIDENCIAS,
                BarChart(IncidenciasPorEmpleado ?? Enumerable.Empty<ChartDTO>(), LanguageService.INCIDENCIAS, x => x.Argument, x => x.Value));
            AddSection(builder, 2, LanguageService.GASTOS_CON_INCIDENCIAS,
                BarChart(GastosConIncidenciasPorEmpleado ?? Enumerable.Empty<ChartDTO>(), LanguageService.GASTOS, x => x.Argument, x => x.Value));
            AddSection(builder, 3, LanguageService.EMPLEADOS_POR_INCIDENCIAS,
                BarChart(EmpleadosPorIncidencia ?? Enumerable.Empty<ChartDTO>(), LanguageService.EMPLEADOS, x => x.Argument, x => x.Value));
        }

        /// <summary>
        /// The top country's Pais is passed through LanguageService.GetLocalizedString before
        /// display, but the top region's Provincia is shown exactly as stored.
        /// </summary>
        private void BuildGeografico(RenderTreeBuilder builder)
        {
            AddFigures(builder, 0, (LanguageService.PAIS_MAYOR_GASTO, PaisMayorGasto?.Pais is { } pais ? LanguageService.GetLocalizedString(pais) : null),
                (LanguageService.REGION_MAYOR_GASTO, ProvinciaMayorGasto?.Provincia), (LanguageService.TOTAL_GASTOS, totalGastosGeografico));
            AddSection(builder, 1, LanguageService.ANALISIS_GEOGRAFICO, DataGrid(geograficoDataPais,
                context => detail =>
                {
                    // When a country row is expanded, the region rows whose Pais equals that row's
                    // Pais are picked and cached. Each one is listed as "province: expense count ·
                    // amount".
                    if (!ReferenceEquals(CurrentRowGeografico, context.DataItem))
                    {
                        CurrentRowGeografico = context.DataItem as DashboardGeograficoDTO;
                        CurrentDetailsRowGeografico = geograficoDataRegion.Where(x => x.Pais == CurrentRowGeografico.Pais).ToList();
                    }
                    detail.AddContent(0, DetailList(CurrentDetailsRowGeografico, x => $"{x.Provincia}: {x.Gastos} · {Money(x.Importe)}"));
                },
                ("Pais", LanguageService.PAIS, null), ("Gastos", LanguageService.NUM_GASTOS, null), ("Importe", LanguageService.IMPORTE, EuroFormat)));
            // The map nests SfMaps, MapsLayers, MapsLayer, MapsBubbleSettings and MapsBubble, each
            // level inside the ChildContent of the one before. Bubble size is read from the Value
            // property of each DataSourceMap item, and the list is cast to IEnumerable<object> to
            // fit the DataSource parameter.
            AddSection(builder, 2, LanguageService.GASTO_TOTAL, map =>
            {
                map.OpenComponent<SfMaps>(0);
                map.AddAttribute(1, "ChildContent", (RenderFragment)(layers =>
                {
                    layers.OpenComponent<MapsLayers>(0);
                    layers.AddAttribute(1, "ChildContent", (RenderFragment)(layer =>
                    {
                        layer.OpenComponent<MapsLayer<string>>(0);
                        layer.AddAttribute(1, "ChildContent", (RenderFragment)(bubbles =>
                        {
                            bubbles.OpenComponent<MapsBubbleSettings>(0);
                            bubbles.AddAttribute(1, "ChildContent", (RenderFragment)(bubble =>
                            {
                                bubble.OpenComponent<MapsBubble<BubbleDataSource>>(0);
                                bubble.AddComponentParameter(1, "ValuePath", "Value");
                                bubble.AddComponentParameter(2, "DataSource", (IEnumerable<object>)DataSourceMap);
                                bubble.CloseComponent();
                            }));
                            bubbles.CloseComponent();
                        }));
                        layer.CloseComponent();
                    }));
                    layers.CloseComponent();
                }));
                map.CloseComponent();
            });
        }

        /// <summary>
        /// Unlike the other two figures, the top-employee figure reads Aux of its row, not
        /// Argument. The chart sums Amount, not the count, for each Argument of DocsPorGasto.
        /// </summary>
        private void BuildCategoria(RenderTreeBuilder builder)
        {
            AddFigures(builder, 0, (LanguageService.CATEGORIA_GASTO, CategoriaMayorGasto?.Argument),
                (LanguageService.EMPLEADO_MAYOR_GASTO, EmpleadoMayorGasto?.Aux), (LanguageService.SOCIEDAD_MAYOR_GASTO, SociedadMayorGasto?.Argument));
            AddSection(builder, 1, LanguageService.IMPORTE_CATEGORIA_GASTO,
                BarChart(DocsPorGasto ?? Enumerable.Empty<ChartDTO>(), LanguageService.IMPORTE, x => x.Argument, x => x.Amount));
        }

        /// <summary>
        /// Each figure falls back between Argument and Aux and shows the first one that is not
        /// null; the two figures try them in opposite order. The pie sizes its slices by Amount.
        /// </summary>
        private void BuildSector(RenderTreeBuilder builder)
        {
            AddFigures(builder, 0, (LanguageService.TIPOLOGIA_MAYOR_GASTO, TipologiaProvMayorGasto?.Argument ?? TipologiaProvMayorGasto?.Aux),
                (LanguageService.SECTOR_MENOR_GASTO, ProveedorDataMenorGasto?.Aux ?? ProveedorDataMenorGasto?.Argument));
            AddSection(builder, 1, LanguageService.GASTOS_POR_SECTOR, DataGrid(DocsPorProveedorAgrupado,
                context => detail =>
                {
                    // The grid's sector column is Aux. Expanding a sector row lists the
                    // DocsPorProveedor rows with the same Aux as "Argument: count · amount".
                    if (!ReferenceEquals(CurrentRowSector, context.DataItem))
                    {
                        CurrentRowSector = context.DataItem as ChartDTO;
                        CurrentDetailsRowSector = DocsPorProveedor.Where(x => x.Aux == CurrentRowSector.Aux).ToList();
                    }
                    detail.AddContent(0, DetailList(CurrentDetailsRowSector, x => $"{x.Argument}: {x.Value} · {Money(x.Amount)}"));
                },
                ("Aux", LanguageService.SECTOR, null), ("Value", LanguageService.NUM_GASTOS, null), ("Amount", LanguageService.IMPORTE, EuroFormat)));
            AddSection(builder, 2, LanguageService.TIPO_PROVEEDOR, PieChart(DocsPorTipoProveedor ?? Enumerable.Empty<ChartDTO>(), x => x.Amount));
        }

        /// <summary>
        /// Expanding a company lists the DataTableSociedad rows of the same Sociedad. Each line
        /// shows expenses with incidences over all expenses, then the amount: 3 of 10 expenses show
        /// as "3 / 10 · " followed by the amount.
        /// </summary>
        private void BuildSociedad(RenderTreeBuilder builder)
        {
            AddFigures(builder, 0, (LanguageService.INCIDENCIA_MAS_FRECUENTE, SociedadIncidenciaMasFrecuente));
            AddSection(builder, 1, LanguageService.INCIDENCIAS_POR_SOCIEDAD, DataGrid(DataTableSociedadGrouped,
                context => detail =>
                {
                    if (!ReferenceEquals(CurrentRowSociedad, context.DataItem))
                    {
                        CurrentRowSociedad = context.DataItem as TableSociedadDTO;
                        CurrentDetailsRowSociedad = DataTableSociedad.Where(x => x.Sociedad == CurrentRowSociedad.Sociedad).ToList();
                    }
                    detail.AddContent(0, DetailList(CurrentDetailsRowSociedad, x => $"{x.CantidadGastosConIncidencia} / {x.CantidadGastos} · {Money(x.Importe)}"));
                },
                ("Sociedad", LanguageService.SOCIEDAD, null), ("CantidadGastos", LanguageService.CANTIDAD_GASTOS, null),
                ("CantidadGastosConIncidencia", LanguageService.GASTOS_CON_INCIDENCIAS, null), ("Importe", LanguageService.IMPORTE, EuroFormat)));
        }

        /// <summary>
        /// The totals sum Importe and CantidadGastos over DataTableVolumenGrouped, giving 0 when
        /// the list is null. The same list feeds both the grid, which has no detail row, and the
        /// bar chart of Importe per Sociedad.
        /// </summary>
        private void BuildVolumen(RenderTreeBuilder builder)
        {
            AddFigures(builder, 0, (LanguageService.GASTO_TOTAL, DataTableVolumenGrouped?.Sum(x => x.Importe) ?? 0m),
                (LanguageService.TOTAL_CANTIDAD_GASTOS, DataTableVolumenGrouped?.Sum(x => x.CantidadGastos) ?? 0));
            AddSection(builder, 1, LanguageService.VOLUMEN_DE_GASTO, DataGrid(DataTableVolumenGrouped, null,
                ("Sociedad", LanguageService.SOCIEDAD, null), ("CantidadGastos", LanguageService.CANTIDAD_GASTOS, null), ("Importe", LanguageService.IMPORTE, EuroFormat)));
            AddSection(builder, 2, LanguageService.VOLUMEN,
                BarChart(DataTableVolumenGrouped ?? Enumerable.Empty<TableSociedadDTO>(), LanguageService.IMPORTE, x => x.Sociedad, x => x.Importe));
        }
    }
}
