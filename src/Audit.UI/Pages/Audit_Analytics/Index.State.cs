/*
 * Declares the routable Blazor component served at "/audit" together with the private state it
 * works from: ChartDTO sequences and single ChartDTO values, TableSociedadDTO and
 * DashboardGeograficoDTO rows, TipoDTO entries, and counters, strings and flags. Because every
 * member here is private, these values can only be set from within the Index partial class.
 */
using Microsoft.AspNetCore.Components;
using Audit.Model.DTOs;
using System.Security.Claims;
using DevExpress.Blazor;
using Audit.Model.DTOs.Dashboards;
using DevExpress.Data.Filtering;

namespace Audit.UI.Pages.Audit_Analytics
{
    [Route("/audit")]
    public partial class Index : ComponentBase
    {
        //---- accesos

        private bool Access { get; set; }
        /// <summary>
        /// Sequences declared with ? are nullable, so any code or markup that enumerates them must
        /// allow for null first.
        /// </summary>
        private IEnumerable<ChartDTO>? IncidenciaPorGasto { get; set; }
        private IEnumerable<ChartDTO>? DocsPorIncidencia { get; set; }
        private IEnumerable<ChartDTO>? EmpleadosPorIncidencia { get; set; }

        private IEnumerable<ChartDTO>? GastosConIncidenciasPorEmpleado { get; set; }
        private IEnumerable<ChartDTO>? TableImpactoData { get; set; }
        private IEnumerable<ChartDTO>? ImpactoPorIncidencia { get; set; }

        private string IncidenciaMayorImpacto { get; set; }
        /// <summary>
        /// Unlike the ? sequences, the CurrentDetailsRow properties are declared non-nullable but
        /// get no initializer here.
        /// </summary>
        private IEnumerable<ChartDTO> CurrentDetailsRowIncidenciaImpacto { get; set; }

        private IEnumerable<ChartDTO>? IncidenciasPorEmpleado { get; set; }
        /// <summary>
        /// Each of these ChartDTO properties holds a single value rather than a series, and none of
        /// them has an initializer here.
        /// </summary>
        private ChartDTO EmpleadoDataMasIncidencias { get; set; }
        private ChartDTO EmpleadoDataMasGastos { get; set; }
        private ChartDTO EmpleadoDataMayorImporte { get; set; }

        private IEnumerable<ChartDTO>? DocsPorGasto { get; set; }
        private ChartDTO CategoriaMayorGasto { get; set; }
        private ChartDTO SociedadMayorGasto { get; set; }
        private ChartDTO EmpleadoMayorGasto { get; set; }

        private IEnumerable<ChartDTO>? DocsPorProveedor { get; set; }
        private ChartDTO ProveedorDataMenorGasto { get; set; }

        private IEnumerable<ChartDTO>? DocsPorTipoProveedor { get; set; }

        private ChartDTO TipologiaProvMayorGasto { get; set; }

        private IEnumerable<TableSociedadDTO>? DataTableSociedad { get; set; }
        /// <summary>
        /// Each table keeps a plain sequence and a Grouped sequence of the same row type side by
        /// side, plus a CurrentDetailsRow sequence.
        /// </summary>
        private IEnumerable<TableSociedadDTO>? DataTableSociedadGrouped { get; set; }
        private IEnumerable<TableSociedadDTO> CurrentDetailsRowSociedad { get; set; }

        private IEnumerable<TableSociedadDTO>? DataTableVolumen { get; set; }
        private IEnumerable<TableSociedadDTO>? DataTableVolumenGrouped { get; set; }
        private IEnumerable<TableSociedadDTO> CurrentDetailsRowVolumen { get; set; }

        private IEnumerable<DashboardGeograficoDTO>? geograficoDataPais { get; set; }
        private IEnumerable<DashboardGeograficoDTO>? geograficoDataRegion { get; set; }
        private IEnumerable<TipoDTO>? Incidencias { get; set; }
        private IEnumerable<DashboardGeograficoDTO> CurrentDetailsRowGeografico { get; set; }

        private IEnumerable<ChartDTO> CurrentDetailsRowSector { get; set; }
        private IEnumerable<ChartDTO>? DocsPorProveedorAgrupado { get; set; }
        private bool isLoading { get; set; }
        /// <summary>
        /// Because these two counts are int?, null stays distinct from zero, while totalDocumentos
        /// and totalGastosGeografico are plain int and start at 0.
        /// </summary>
        private int? totalEmpleados { get; set; }
        private int? totalIncidencias { get; set; }
        private int totalDocumentos { get; set; }

        private int? TotalIncidenciasCurrentSociedad { get; set; }
        private string SociedadIncidenciaMasFrecuente { get; set; }

        private DashboardGeograficoDTO PaisMayorGasto { get; set; }
        private DashboardGeograficoDTO ProvinciaMayorGasto { get; set; }
        private int totalGastosGeografico { get; set; }

        /// <summary>
        /// Like Access and isLoading, this is a plain bool that holds false until it is assigned.
        /// </summary>
        private bool esDaldanexInter { get; set; }

    }

}
