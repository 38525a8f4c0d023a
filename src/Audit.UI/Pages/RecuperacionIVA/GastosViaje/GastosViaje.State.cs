/*
 * Holds the state of the GastosViaje Blazor component as private fields: nullable sequences for
 * its tables, geographic breakdowns, chart data and detail rows, the selected company row, and
 * flags and percentages. No field here is assigned beyond its initial value.
 */
using System;
using System.Collections.Generic;
using Audit.Model.DTOs;
using Audit.Model.DTOs.Dashboards;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace Audit.UI.Pages.RecuperacionIVA.GastosViaje;

public partial class GastosViaje : ComponentBase
{
    /// <summary>
    /// Starts false and stays false until some code assigns it.
    /// </summary>
    bool Access = false;

    /// <summary>
    /// Each sequence is nullable and starts as null, so code that reads one must handle the case
    /// where nothing has been assigned yet.
    /// </summary>
    IEnumerable<TipoDTO>? Incidencias;
    IEnumerable<TableEvolucionDTO>? DataTableEvolucion;
    IEnumerable<DataRemesaDTO>? DataTableRemesa;
    IEnumerable<TableIvaSociedadesDTO>? DataTableSociedades;
    IEnumerable<TableIvaSociedadesDTO>? DataTableSociedadesOrderIvaRecup;
    TableIvaSociedadesDTO CurrentRowSociedad;
    IEnumerable<TableIvaSociedadesDTO>? CurrentDetailsRowSociedad;
    IEnumerable<TableIvaSociedadesDTO>? DataTableSociedadesDetail;
    IEnumerable<DashboardGeograficoDTO>? geograficoDataPais;
    IEnumerable<DashboardGeograficoDTO>? geograficoDataRegion;
    IEnumerable<DashboardGeograficoDTO>? CurrentDetailsRowGeografico;
    IEnumerable<TableSectorDTO>? DataTableSector;
    IEnumerable<TableSectorDTO>? DataTableSectorChart;
    IEnumerable<OpcionMejoraDTO>? DataTableOpcionMejora;
    IEnumerable<TableIvaSociedadesDTO>? DataTableDocumentacion;
    IEnumerable<TableEvolucionDTO>? DataTableDocumentacionAño;
    /// <summary>
    /// Both flags start false.
    /// </summary>
    bool isLoading = false;
    bool isDownloading = false;


    /// <summary>
    /// Both percentages start at zero.
    /// </summary>
    private decimal PorcentajeRecuperadoEvolucion = 0;
    private decimal PorcentajeRecuperadoSociedades = 0;
}
