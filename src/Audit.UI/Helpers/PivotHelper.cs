/*
 * Turns collections of reporting DTOs into single-sheet Excel workbooks, built with the Open XML
 * SDK inside a MemoryStream and returned as a byte array. Every Create overload follows the same
 * steps. It builds the workbook, one worksheet part and one Sheet entry, then writes a header row
 * from LanguageService texts and appends one row per record or per group. It then calls
 * ExcelHelper.ApplyWidth and ApplyGenericFormat before saving. ApplyGenericFormat relies on
 * AddBoldCellStyle to register a bold cell format and on GetColumnName to size the header
 * AutoFilter range. CreatePivotStatic and CreateDynamic build similar sheets but skip the width
 * and header-format steps.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

/// <summary>
/// The class has no fields, and every method creates its own stream and document, so calls share no
/// state with each other.
/// </summary>
public static class PivotHelper
{
    /// <summary>
    /// Builds one row per distinct (Gasto, Proveedor) pair. For each year found in data it adds a
    /// count column and an Importe-sum column, then the overall count and sum. data is enumerated
    /// several times: once for the years, once for the grouping, and again inside each group for
    /// every year. A deferred query passed as data therefore runs more than once. Empty data yields
    /// only the header row, holding the four fixed titles.
    /// </summary>
    public static byte[] Create(IEnumerable<ReportingDTO> data)
    {
        using var ms = new MemoryStream();
        // The document writes into ms, but its parts reach the stream only when this using block
        // disposes it. That is why the bytes are read after the block closes and not inside it.
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet();
            SheetData sheetData = new SheetData();
            worksheetPart.Worksheet.Append(sheetData);
            // The Sheets list is added after the worksheet part exists, so GetIdOfPart can return
            // the relationship id that the Sheet entry needs.
            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
            // Id is the relationship id linking this Sheet entry to worksheetPart. SheetId 1 is
            // unique because this is the only sheet in the workbook.
            Sheet sheet = new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Report" };
            sheets.Append(sheet);

            // Cabecera principal
            Row headerRow1 = new Row();
            // The header row is appended before any data so it stays row 1. ApplyGenericFormat
            // later takes the first Row as the header to bold and filter.
            sheetData.AppendChild(headerRow1);
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.CATEGORIA) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.PROVEEDOR) });

            // Agrega "Cantidad gastos" e "Importe" por año
            var years = data.Select(d => d.Año).Distinct().OrderBy(y => y).ToList();

            // years is sorted ascending and fixed before any row is written, so the header and
            // every data row emit their per-year pairs in the same order and the columns line up.
            // With years 2022 and 2023 the header reads: CATEGORIA, PROVEEDOR, count 2022, amount
            // 2022, count 2023, amount 2023, and then the two totals.
            foreach (var year in years)
            {
                headerRow1.Append(new Cell
                { DataType = CellValues.String, CellValue = new CellValue($"{LanguageService.CANTIDAD_GASTOS} {year}") });
                headerRow1.Append(new Cell
                { DataType = CellValues.String, CellValue = new CellValue($"{LanguageService.IMPORTE} {year}") });
            }

            // Totales generales
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.TOTAL_CANTIDAD_GASTOS) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.TOTAL_IMPORTE) });

            // Grouping on the anonymous pair compares Gasto and Proveedor by value, so each
            // distinct combination gives exactly one row, sorted by Gasto and then Proveedor. The
            // first column, headed with the CATEGORIA text, takes the Gasto key.
            var groupedData = data
                .GroupBy(d => new { d.Gasto, d.Proveedor })
                .OrderBy(g => g.Key.Gasto)
                .ThenBy(g => g.Key.Proveedor);

            foreach (var group in groupedData)
            {
                // Cells carry no CellReference, so a cell's column is set by its position in the
                // row. Each data row must append as many cells as the header, in the same order,
                // for the values to sit under the right titles.
                Row rowData = new Row();

                // Agrega Gasto y Proveedor
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(group.Key.Gasto) });
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(group.Key.Proveedor) });

                // Agrega los datos por año
                foreach (var year in years)
                {
                    // For each year the group is filtered again to count its records and sum
                    // Importe. A year with no records for this pair writes 0 and 0, so the column
                    // is never skipped. Example: a pair with 2022 amounts 5 and 7 and one 2023
                    // amount of 4 writes 2, 12, 1, 4.
                    rowData.Append(new Cell
                    {
                        DataType = CellValues.Number,
                        CellValue = new CellValue(group.Where(d => d.Año == year).Count().ToString(System.Globalization.CultureInfo.InvariantCulture))
                    });
                    // InvariantCulture keeps a dot as the decimal separator whatever the server
                    // culture is, which is the form stored numeric cell values use.
                    rowData.Append(new Cell
                    {
                        DataType = CellValues.Number,
                        CellValue = new CellValue(group.Where(d => d.Año == year).Sum(d => d.Importe).ToString(System.Globalization.CultureInfo.InvariantCulture))
                    });
                }

                // Totales generales
                rowData.Append(new Cell
                {
                    DataType = CellValues.Number,
                    CellValue = new CellValue(group.Count().ToString(System.Globalization.CultureInfo.InvariantCulture))
                });
                // The overall totals are taken over the whole group, so they equal the sum of the
                // per-year cells. For the example pair they are 3 and 16.
                rowData.Append(new Cell
                {
                    DataType = CellValues.Number,
                    CellValue = new CellValue(group.Sum(d => d.Importe).ToString(System.Globalization.CultureInfo.InvariantCulture))
                });

                // Rows are appended in the sorted group order, directly below the header row.
                sheetData.AppendChild(rowData);
            }
            // Ajustar el ancho de las columnas del Excel
            ExcelHelper.ApplyWidth(sheetData, worksheetPart, wXtra: 1.1);

            // Aplicar autofiltro en Excel gegérico
            ApplyGenericFormat(sheetData, worksheetPart, document);

            // Guardar y cerrar el documento
            workbookPart.Workbook.Save();
        }

        // Devuelve los bytes del archivo Excel
        ms.Seek(0, SeekOrigin.Begin);
        // ToArray copies the entire buffer regardless of the stream position, giving the bytes of
        // the complete package.
        return ms.ToArray();
    }
    /// <summary>
    /// Builds one row per (Gasto, Proveedor, Categoria) triple, with one Importe column for each
    /// year-quarter found in data plus a row total. Amounts are first summed per quarter into
    /// lookup dictionaries, then read back for each row and quarter. A null Importe counts as 0 in
    /// every sum.
    /// </summary>
    public static byte[] Create(IEnumerable<ReportingGastosDTO> data)
    {
        using var ms = new MemoryStream();
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet();
            SheetData sheetData = new SheetData();
            worksheetPart.Worksheet.Append(sheetData);
            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
            // Only the sheet name and the columns differ from the other overloads; the part and
            // relationship setup is the same.
            Sheet sheet = new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Report Gastos" };
            sheets.Append(sheet);

            // Cabecera principal
            Row headerRow1 = new Row();
            sheetData.AppendChild(headerRow1);
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.CATEGORIA) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.PROVEEDOR) });
            // Three fixed columns come before the quarter columns here, because rows are keyed by
            // category, provider and expense.
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.GASTOS) });

            // rawData holds one entry per (Año, Trimestre), ordered by year and then quarter. Each
            // entry carries a label such as Q1 2023 and a dictionary from the (Gasto, Proveedor,
            // Categoria) tuple to the summed Importe for that quarter. The inner GroupBy yields
            // unique keys, so ToDictionary never meets a duplicate. ToList materializes the result
            // because it is searched once per row and quarter.
            var rawData = data
                .GroupBy(d => new { d.Año, d.Trimestre })
                .OrderBy(g => g.Key.Año).ThenBy(g => g.Key.Trimestre) // Asegurar el orden de los trimestres
                .Select(g => new
                {
                    Periodo = $"Q{g.Key.Trimestre} {g.Key.Año}",
                    Importes = g.GroupBy(x => new { x.Gasto, x.Proveedor, x.Categoria })
                                .ToDictionary(
                                    x => (x.Key.Gasto, x.Key.Proveedor, x.Key.Categoria),
                                    x => x.Sum(d => d.Importe ?? 0)
                                )
                })
                .ToList();

            // 2. Extraer etiquetas ordenadas de trimestres
            var trimestres = rawData.Select(p => p.Periodo).Distinct().ToList();

            // 3. Crear encabezados con estructura organizada
            foreach (var periodo in trimestres)
            {
                // One Importe column is written per quarter label. The labels come from the
                // ordered rawData, so the columns run by year and then quarter.
                headerRow1.Append(new Cell
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue($"{LanguageService.IMPORTE} {periodo}")
                });
            }
            // Totales generales
            headerRow1.Append(new Cell
            { DataType = CellValues.String, CellValue = new CellValue(LanguageService.TOTAL_IMPORTE) });

            // 4. Agrupar los datos
            var groupedData = data
                .GroupBy(d => new { d.Gasto, d.Proveedor, d.Categoria })
                .OrderBy(g => g.Key.Categoria)
                .ThenBy(g => g.Key.Proveedor)
                .ToList();

            // 5. Generar filas en Excel
            foreach (var group in groupedData)
            {
                // Rows come from a second grouping of data on the same triple used for the
                // dictionary keys, ordered by Categoria and then Proveedor. The tuple built from
                // group.Key is what the dictionary lookup must match.
                Row row = new Row();

                // Categoría, Proveedor y Gasto
                row.Append(new Cell { CellValue = new CellValue(group.Key.Categoria), DataType = CellValues.String });
                row.Append(new Cell { CellValue = new CellValue(group.Key.Proveedor), DataType = CellValues.String });
                row.Append(new Cell { CellValue = new CellValue(group.Key.Gasto), DataType = CellValues.String });

                // Agregar valores organizados en columnas por trimestre
                decimal total = 0;
                // For each quarter the matching rawData entry is found by its label, and the row's
                // tuple is looked up in it. Example: with quarters Q1 2023 and Q2 2023, a triple
                // that sums to 10 in Q1 and is absent from Q2 writes 10, then 0, then a total of
                // 10.
                foreach (var periodo in trimestres)
                {
                    // value starts at 0 and only amounts that are found are added to total, so
                    // quarters without data add nothing to the row total.
                    decimal value = 0;
                    var periodoData = rawData.FirstOrDefault(p => p.Periodo == periodo);
                    if (periodoData != null && periodoData.Importes.TryGetValue(
                        (group.Key.Gasto, group.Key.Proveedor, group.Key.Categoria), out value))
                    {
                        row.Append(new Cell
                        {
                            CellValue = new CellValue(value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            DataType = CellValues.Number
                        });
                        total = total + value;
                    }
                    else
                    {
                        // A quarter with no amount still gets a 0 cell, so the later quarter
                        // columns and the total stay aligned under their headers.
                        row.Append(new Cell { CellValue = new CellValue("0"), DataType = CellValues.Number });
                    }
                }
                // Totales generales
                row.Append(new Cell
                { DataType = CellValues.Number, CellValue = new CellValue(total.ToString(System.Globalization.CultureInfo.InvariantCulture)) });

                // Each finished row is placed below the header in the order of groupedData.
                sheetData.AppendChild(row);
            }

            // Ajustar el ancho de las columnas del Excel
            ExcelHelper.ApplyWidth(sheetData, worksheetPart, wXtra: 1.1);

            // Aplicar autofiltro en Excel gegérico
            ApplyGenericFormat(sheetData, worksheetPart, document);

            // Guardar y cerrar el documento
            workbookPart.Workbook.Save();
        }

        // Devuelve los bytes del archivo Excel
        ms.Seek(0, SeekOrigin.Begin);
        return ms.ToArray();
    }
    /// <summary>
    /// Writes one row per input record without grouping, sorted by Pais and then Provincia. Records
    /// with equal country and province keep their input order, because OrderBy is a stable sort.
    /// </summary>
    public static byte[] Create(IEnumerable<ReportingGeograficoDTO> data)
    {
        using var ms = new MemoryStream();
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet();
            SheetData sheetData = new SheetData();
            worksheetPart.Worksheet.Append(sheetData);
            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheet = new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Reporte Geográfico" };
            sheets.Append(sheet);

            // Cabecera principal
            Row headerRow1 = new Row();
            sheetData.AppendChild(headerRow1);
            // There are seven header titles, one for each of the seven cells appended per record
            // below.
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.PAIS) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.PROVINCIA) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.PROVEEDOR) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.TIPO_PROVEEDOR) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.AÑO) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.TRIMESTRE) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.IMPORTE) });


            // Despite the variable name, this is the records sorted, not grouped.
            var groupedData = data
               .OrderBy(d => d.Pais)
               .ThenBy(d => d.Provincia)
               .ToList();

            foreach (var row in groupedData)
            {
                Row rowData = new Row();

                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Pais) });
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Provincia) });
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Proveedor) });
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.TipoProveedor) });
                // Año and Trimestre are nullable here and are written as text cells through
                // ?.ToString(). Only Importe is written as a number, with invariant formatting.
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Año?.ToString()) });
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Trimestre?.ToString()) });
                rowData.Append(new Cell { DataType = CellValues.Number, CellValue = new CellValue(row.Importe?.ToString(System.Globalization.CultureInfo.InvariantCulture)) });

                // Each record becomes one row, in sorted order.
                sheetData.AppendChild(rowData);
            }
            // Ajustar el ancho de las columnas del Excel
            ExcelHelper.ApplyWidth(sheetData, worksheetPart, wXtra: 1.3);

            // Aplicar autofiltro en Excel gegérico
            ApplyGenericFormat(sheetData, worksheetPart, document);

            // Guardar y cerrar el documento
            workbookPart.Workbook.Save();
        }

        // Devuelve los bytes del archivo Excel
        ms.Seek(0, SeekOrigin.Begin);
        return ms.ToArray();
    }
    /// <summary>
    /// Writes one row per record, sorted by Empleado, then Año, then Trimestre. The year and
    /// quarter are joined into a single period label in the last column.
    /// </summary>
    public static byte[] Create(IEnumerable<ReportingEmpleadoDTO> data)
    {
        using var ms = new MemoryStream();
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet();
            SheetData sheetData = new SheetData();
            worksheetPart.Worksheet.Append(sheetData);
            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheet = new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Reporte de Empleados" };
            sheets.Append(sheet);

            // Cabecera principal
            Row headerRow1 = new Row();
            sheetData.AppendChild(headerRow1);
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.EMPLEADO) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.LIQUIDACION) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.CANTIDAD_TICKETS) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.SUMA_IMPORTE) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.PERIODO) });

            var groupedData = data
               .OrderBy(d => d.Empleado).ThenBy(d => d.Año).ThenBy(d => d.Trimestre)
               .ToList();

            foreach (var row in groupedData)
            {
                Row rowData = new Row();

                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Empleado) });
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Liquidacion) });
                // CantidadTickets is written as given. SumaImportes falls back to 0 when it is
                // null, so the numeric cell is never empty.
                rowData.Append(new Cell { DataType = CellValues.Number, CellValue = new CellValue(row.CantidadTickets.ToString()) });
                rowData.Append(new Cell { DataType = CellValues.Number, CellValue = new CellValue(row.SumaImportes?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "0") });
                // The period label puts the quarter before the year: Trimestre 2 and Año 2024 give
                // Q2 2024. The quarter headers of the expense report use the same pattern.
                string periodo = $"Q{row.Trimestre} {row.Año}";
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(periodo) });
                sheetData.AppendChild(rowData);
            }
            // Ajustar el ancho de las columnas del Excel
            ExcelHelper.ApplyWidth(sheetData, worksheetPart, wXtra: 1.3);

            // Aplicar autofiltro en Excel gegérico
            ApplyGenericFormat(sheetData, worksheetPart, document);

            // Guardar y cerrar el documento
            workbookPart.Workbook.Save();
        }

        // Devuelve los bytes del archivo Excel
        ms.Seek(0, SeekOrigin.Begin);
        return ms.ToArray();
    }
    /// <summary>
    /// Writes one row per record with the employee, the period label, the incidence text and its
    /// count. Rows are sorted by employee, year and quarter, so an employee's rows follow the order
    /// of Año and Trimestre.
    /// </summary>
    public static byte[] Create(IEnumerable<Audit.Model.DTOs.AnalisisIncidenciasDTO> data)
    {
        using var ms = new MemoryStream();
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet();
            SheetData sheetData = new SheetData();
            worksheetPart.Worksheet.Append(sheetData);
            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheet = new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Análisis de Incidencias" };
            sheets.Append(sheet);

            // Cabecera principal
            Row headerRow1 = new Row();
            sheetData.AppendChild(headerRow1);
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.EMPLEADO) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.PERIODO) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.INCIDENCIA) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.INCIDENCIAS) });

            var groupedData = data
               .OrderBy(d => d.Empleado).ThenBy(d => d.Año).ThenBy(d => d.Trimestre)
               .ToList();

            foreach (var row in groupedData)
            {
                Row rowData = new Row();
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Empleado) });
                // This builds the same Q{quarter} {year} label as the employee report, placed here
                // as the second column.
                string periodo = $"Q{row.Trimestre} {row.Año}";
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(periodo) });
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Incidencia) });
                // Incidencias is the numeric count column; Incidencia, beside it, is written as
                // text.
                rowData.Append(new Cell { DataType = CellValues.Number, CellValue = new CellValue(row.Incidencias.ToString()) });
                sheetData.AppendChild(rowData);
            }
            // Ajustar el ancho de las columnas del Excel
            ExcelHelper.ApplyWidth(sheetData, worksheetPart, wXtra: 1.5);

            // Aplicar autofiltro en Excel gegérico
            ApplyGenericFormat(sheetData, worksheetPart, document);

            // Guardar y cerrar el documento
            workbookPart.Workbook.Save();
        }

        // Devuelve los bytes del archivo Excel
        ms.Seek(0, SeekOrigin.Begin);
        return ms.ToArray();
    }
    /// <summary>
    /// Writes one row per record, sorted by Empleado, Año and Mes. The month column shows MesText
    /// rather than Mes, so sorting follows Mes while the displayed label comes from MesText.
    /// </summary>
    public static byte[] Create(IEnumerable<ReportingFechaDTO> data)
    {
        using var ms = new MemoryStream();
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet();
            SheetData sheetData = new SheetData();
            worksheetPart.Worksheet.Append(sheetData);
            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheet = new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = "Reporte de Fechas" };
            sheets.Append(sheet);

            // Cabecera principal
            Row headerRow1 = new Row();
            sheetData.AppendChild(headerRow1);
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.EMPLEADO) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.AÑO) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.MES) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.CANTIDAD_TICKETS) });
            headerRow1.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.SUMA_IMPORTE) });

            var groupedData = data
               .OrderBy(d => d.Empleado).ThenBy(d => d.Año).ThenBy(d => d.Mes)
               .ToList();

            foreach (var row in groupedData)
            {
                Row rowData = new Row();

                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.Empleado) });
                // A null Año gives an empty value. A null CantidadTickets or SumaImportes gives 0.
                rowData.Append(new Cell { DataType = CellValues.Number, CellValue = new CellValue(row.Año != null ? row.Año.ToString() : "") });
                // Substring(3) drops the first three characters of MesText, and a null MesText
                // stays null through the ?. operator. A non-null MesText shorter than three
                // characters makes Substring throw.
                rowData.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(row.MesText?.Substring(3)) });
                rowData.Append(new Cell { DataType = CellValues.Number, CellValue = new CellValue(row.CantidadTickets != null ? row.CantidadTickets.ToString() : "0") });
                rowData.Append(new Cell { DataType = CellValues.Number, CellValue = new CellValue(row.SumaImportes?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "0") });
                sheetData.AppendChild(rowData);
            }
            // Ajustar el ancho de las columnas del Excel
            ExcelHelper.ApplyWidth(sheetData, worksheetPart, wXtra: 1.5);

            // Aplicar autofiltro en Excel gegérico
            ApplyGenericFormat(sheetData, worksheetPart, document);

            // Guardar y cerrar el documento
            workbookPart.Workbook.Save();
        }

        // Devuelve los bytes del archivo Excel
        ms.Seek(0, SeekOrigin.Begin);
        return ms.ToArray();
    }
    // Método para aplicar autofiltro y formato en negrita a la cabecera
    public static void ApplyGenericFormat(SheetData sheetData, WorksheetPart worksheetPart, SpreadsheetDocument document)
    {
        // Añadir estilo en negrita al documento.
        AddBoldCellStyle(document);

        // Obtener la primera fila (cabecera) y aplicar formato en negrita a cada celda de esa fila
        Row headerRow = sheetData.Elements<Row>().FirstOrDefault();
        // Only the first Row is treated as the header. Every Create overload appends its header
        // row first, so that is the row that gets bold and filtered.
        if (headerRow != null)
        {
            foreach (Cell cell in headerRow.Elements<Cell>())
            {
                // StyleIndex 1 points to the second CellFormat in the stylesheet. This matches the
                // bold format when AddBoldCellStyle builds the stylesheet from scratch, as in each
                // Create overload: the default format is at index 0 and the bold one at index 1.
                cell.StyleIndex = 1;  // El índice del estilo debe coincidir con el que hayas creado
            }
        }

        // The AutoFilter element is appended at the end of the worksheet, after SheetData and any
        // elements already added to it.
        var worksheet = worksheetPart.Worksheet;
        // The header cell count gives the last filtered column. Eight header cells, as in the
        // ReportingDTO overload with two years, give the range A1:H1.
        int count = headerRow.Elements<Cell>().Count();
        string lastColumnReference = $"A1:{GetColumnName(count)}1";
        // Añadir el AutoFilter (filtros en la cabecera)
        var autoFilter = new AutoFilter() { Reference = lastColumnReference };

        // Añadir el autofiltro después de los datos
        worksheet.Append(autoFilter);

        // The worksheet is saved here; the callers then save the workbook before the document is
        // disposed.
        worksheetPart.Worksheet.Save();
    }
    /// <summary>
    /// Converts a 1-based column number into its letter name in the bijective base-26 scheme
    /// spreadsheets use. Each pass takes (dividend - 1) % 26 as the rightmost letter and then
    /// strips it off. Example: 28 gives modulo 1, letter B, and dividend (28 - 1) / 26 = 1; the
    /// next pass gives modulo 0, letter A, so the result is AB. 26 gives Z alone, and 0 or a
    /// negative number returns an empty string.
    /// </summary>
    private static string GetColumnName(int index)
    {
        int dividend = index;
        string columnName = string.Empty;

        while (dividend > 0)
        {
            // Subtracting 1 first maps 1..26 to 0..25, since this scheme has no zero digit: 26 is
            // Z, not A followed by a zero.
            int modulo = (dividend - 1) % 26;
            columnName = Convert.ToChar('A' + modulo) + columnName;
            // Integer division drops any remainder, leaving the number of full 26-letter cycles
            // still to encode.
            dividend = (dividend - modulo) / 26;
        }

        return columnName;
    }
    /// <summary>
    /// Makes sure the workbook has a stylesheet with a bold Calibri 11 black font and a cell format
    /// that uses it. If any existing font already has a Bold element, nothing is added and only the
    /// stylesheet is saved. On a fresh document it also creates default entries at index 0 for
    /// fonts, fills, borders, cell style formats and cell formats, ahead of the bold entries.
    /// </summary>
    private static void AddBoldCellStyle(SpreadsheetDocument document)
    {
        // 1. Insertar o acceder al estilo de celdas (CellFormat)
        WorkbookStylesPart stylesPart;

        // Si el estilo no existe, creamos uno nuevo
        if (document.WorkbookPart
            .GetPartsOfType<WorkbookStylesPart>()
            .Count() > 0)
        {
            // An existing styles part is reused, so a later call does not add a second styles
            // part.
            stylesPart = document.WorkbookPart
                .GetPartsOfType<WorkbookStylesPart>().First();
        }
        else
        {
            stylesPart = document.WorkbookPart
                .AddNewPart<WorkbookStylesPart>();
        }

        // A newly added styles part has no Stylesheet yet, so one is created before its
        // collections are read.
        if (stylesPart.Stylesheet == null)
        {
            stylesPart.Stylesheet = new Stylesheet();
        }

        // Si ya tienes algunos estilos, sólo añadimos nuevos.
        // Si no tienes fuentes, creamos una fuente y la agregamos.
        if (stylesPart.Stylesheet.Fonts == null ||
            !stylesPart.Stylesheet.Fonts.Elements<Font>().Any(f => f.Bold != null))
        {
            // A missing Fonts collection gets a plain default font at index 0, so the bold font
            // appended next lands at index 1.
            if (stylesPart.Stylesheet.Fonts == null)
            {
                stylesPart.Stylesheet.Fonts = new Fonts();
                stylesPart.Stylesheet.Fonts.Count = 1;
                stylesPart.Stylesheet.Fonts.AppendChild(new Font());
            }

            Fonts fonts = stylesPart.Stylesheet.Fonts;
            Font boldFont = new Font(
                new Bold(),                    // agrega <b/>
                new FontSize() { Val = 11 },   // tamaño 11
                new Color() { Rgb = "000000" }, // color negro
                new FontName() { Val = "Calibri" } // nombre de fuente
            );
            fonts.AppendChild(boldFont);
            // Count is kept equal to the number of fonts, because the bold format below derives
            // its FontId from this count.
            fonts.Count++;

            // Asegurar que se agregan Fills, Borders, etc. si no existen
            if (stylesPart.Stylesheet.Fills == null)
            {
                // The fill, border and cell style format defaults created here at index 0 are what
                // the bold format refers to through FillId, BorderId and FormatId 0.
                stylesPart.Stylesheet.Fills = new Fills();
                stylesPart.Stylesheet.Fills.Count = 1;
                stylesPart.Stylesheet.Fills.AppendChild(new Fill() { PatternFill = new PatternFill() { PatternType = PatternValues.None } });
            }

            if (stylesPart.Stylesheet.Borders == null)
            {
                stylesPart.Stylesheet.Borders = new Borders();
                stylesPart.Stylesheet.Borders.Count = 1;
                stylesPart.Stylesheet.Borders.AppendChild(new Border());
            }

            if (stylesPart.Stylesheet.CellStyleFormats == null)
            {
                stylesPart.Stylesheet.CellStyleFormats = new CellStyleFormats();
                stylesPart.Stylesheet.CellStyleFormats.Count = 1;
                stylesPart.Stylesheet.CellStyleFormats.AppendChild(new CellFormat());
            }

            // Finalmente, añadimos el CellFormat con la fuente en negrita
            if (stylesPart.Stylesheet.CellFormats == null)
            {
                stylesPart.Stylesheet.CellFormats = new CellFormats();
                stylesPart.Stylesheet.CellFormats.Count = 1;
                stylesPart.Stylesheet.CellFormats.AppendChild(new CellFormat());
            }

            // FontId = Fonts.Count - 1 points to the bold font just appended, which is the last
            // font. On a fresh document Fonts goes from 1 to 2, giving FontId 1, and CellFormats
            // then holds the default at 0 and the bold format at 1. That is the index
            // ApplyGenericFormat assigns. ApplyFont true makes the font take effect.
            stylesPart.Stylesheet.CellFormats.AppendChild(
                new CellFormat
                {
                    FontId = (uint)(stylesPart.Stylesheet.Fonts.Count - 1),
                    FillId = 0,
                    BorderId = 0,
                    FormatId = 0,
                    ApplyFont = true   // Indica que queremos esta fuente
                });
            stylesPart.Stylesheet.CellFormats.Count++;
        }

        // Saving writes the stylesheet into its part. It runs even when no new style was added.
        stylesPart.Stylesheet.Save();
    }
    // ------------------------------------------------------------------------------------
    // 1) Pivote "estático" con OpenXML (agrupación y totales)
    // ------------------------------------------------------------------------------------
    public static byte[] CreatePivotStatic(IEnumerable<ReportingDTO> data)
    {
        // Builds a two-level report. Each Gasto value gets a row with its totals, followed by one
        // indented row per Proveedor within it. Columns hold a count and an Importe sum for each
        // year, plus overall totals. Two header rows are written, and unlike the Create overloads,
        // no column width, bold header or AutoFilter is applied.
        using var ms = new MemoryStream();
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet();
            SheetData sheetData = new SheetData();
            worksheetPart.Worksheet.Append(sheetData);

            Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheetExcel = new Sheet()
            {
                Id = workbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = "Report"
            };
            sheets.Append(sheetExcel);

            // Cabecera
            Row headerRow1 = new Row();
            // Header row 1 carries the year titles; its two leading blanks sit above the category
            // and provider columns.
            sheetData.AppendChild(headerRow1);

            // Encabezados base
            headerRow1.Append(new Cell
            { DataType = CellValues.String, CellValue = new CellValue("") });
            headerRow1.Append(new Cell
            { DataType = CellValues.String, CellValue = new CellValue("") });

            // Años
            var years = data.Select(d => d.Año).Distinct().OrderBy(y => y).ToList();
            foreach (var year in years)
            {
                // Título del bloque (AÑO X)
                headerRow1.Append(new Cell
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue($"{LanguageService.AÑO} {year}")
                });
                // Each year title spans two columns, count and amount, so a blank cell follows it.
                // Example: years 2022 and 2023 give blank, blank, AÑO 2022, blank, AÑO 2023,
                // blank, and then the two total titles. That is eight cells, matching the eight
                // cells of row 2 and of each data row.
                headerRow1.Append(new Cell
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue("")
                });
            }

            // Totales
            headerRow1.Append(new Cell
            {
                DataType = CellValues.String,
                CellValue = new CellValue(LanguageService.TOTAL_CANTIDAD_GASTOS)
            });
            headerRow1.Append(new Cell
            {
                DataType = CellValues.String,
                CellValue = new CellValue(LanguageService.TOTAL_IMPORTE)
            });
            // The second header row names the columns under each year block. Its last two blanks
            // sit under the total titles of row 1.
            Row rowAñoProveedor = new Row();
            sheetData.AppendChild(rowAñoProveedor);
            // Encabezados base
            rowAñoProveedor.Append(new Cell
            {
                DataType = CellValues.String,
                CellValue = new CellValue(LanguageService.CATEGORIA)
            });
            rowAñoProveedor.Append(new Cell
            {
                DataType = CellValues.String,
                CellValue = new CellValue(LanguageService.PROVEEDOR)
            });
            foreach (var year in years)
            {
                rowAñoProveedor.Append(new Cell
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(LanguageService.CANTIDAD_GASTOS)
                });
                rowAñoProveedor.Append(new Cell
                {
                    DataType = CellValues.String,
                    CellValue = new CellValue(LanguageService.IMPORTE)
                });
            }

            // Columnas de totales
            rowAñoProveedor.Append(new Cell
            {
                DataType = CellValues.String,
                CellValue = new CellValue("")
            });
            rowAñoProveedor.Append(new Cell
            {
                DataType = CellValues.String,
                CellValue = new CellValue("")
            });

            // Agrupación
            var groupedData = data
                .GroupBy(d => d.Gasto)
                .Select(group => new
                {
                    Categoria = group.Key,
                    TotalesPorAño = years.Select(year => new
                    {
                        Año = year,
                        TotalCantidadGastos = group.Where(d => d.Año == year).Count(),
                        TotalImporte = group.Where(d => d.Año == year).Sum(d => d.Importe)
                    }),
                    TotalCantidadGastosGeneral = group.Count(),
                    TotalImporteGeneral = group.Sum(d => d.Importe),
                    Proveedores = group
                        .GroupBy(d => d.Proveedor)
                        .Select(subGroup => new
                        {
                            Proveedor = subGroup.Key,
                            DatosPorAño = years.Select(year => new
                            {
                                Año = year,
                                CantidadGastos = subGroup.Where(d => d.Año == year).Count(),
                                Importe = subGroup.Where(d => d.Año == year).Sum(d => d.Importe)
                            }),
                            TotalCantidadGastosProveedor = subGroup.Count(),
                            TotalImporteProveedor = subGroup.Sum(d => d.Importe)
                        })
                });

            // groupedData is a deferred query, so the per-year and per-provider figures are
            // computed as the loops below enumerate them. Nothing is sorted: categories appear in
            // the order their Gasto first occurs in data, and providers in the order they first
            // occur within each category.
            foreach (var categoria in groupedData)
            {
                Row rowCategoria = new Row();
                rowCategoria.Append(new Cell
                {
                    CellValue = new CellValue(categoria.Categoria),
                    DataType = CellValues.String
                });
                // This empty cell keeps the category row aligned. Category rows leave the provider
                // column blank, and provider rows leave the category column blank.
                rowCategoria.Append(new Cell()); // Columna vacía

                // TotalesPorAño was built from the years list, so its pairs land under the
                // matching year blocks of the header.
                foreach (var totalAño in categoria.TotalesPorAño)
                {
                    rowCategoria.Append(new Cell
                    {
                        CellValue = new CellValue(totalAño.TotalCantidadGastos.ToString()),
                        DataType = CellValues.Number
                    });
                    rowCategoria.Append(new Cell
                    {
                        CellValue = new CellValue(totalAño.TotalImporte.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                        DataType = CellValues.Number
                    });
                }

                // Category totals cover every record of that Gasto, so they equal the sum of its
                // provider rows' totals.
                rowCategoria.Append(new Cell
                {
                    CellValue = new CellValue(categoria.TotalCantidadGastosGeneral.ToString()),
                    DataType = CellValues.Number
                });
                rowCategoria.Append(new Cell
                {
                    CellValue = new CellValue(categoria.TotalImporteGeneral.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    DataType = CellValues.Number
                });

                sheetData.AppendChild(rowCategoria);

                // Provider rows follow their category row directly, which produces the two-level
                // layout.
                foreach (var proveedor in categoria.Proveedores)
                {
                    Row rowProveedor = new Row();
                    rowProveedor.Append(new Cell()); // Columna vacía (por sub-nivel)
                    rowProveedor.Append(new Cell
                    {
                        CellValue = new CellValue(proveedor.Proveedor),
                        DataType = CellValues.String
                    });

                    foreach (var datosAño in proveedor.DatosPorAño)
                    {
                        rowProveedor.Append(new Cell
                        {
                            CellValue = new CellValue(datosAño.CantidadGastos.ToString()),
                            DataType = CellValues.Number
                        });
                        rowProveedor.Append(new Cell
                        {
                            CellValue = new CellValue(datosAño.Importe.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            DataType = CellValues.Number
                        });
                    }

                    rowProveedor.Append(new Cell
                    {
                        CellValue = new CellValue(proveedor.TotalCantidadGastosProveedor.ToString()),
                        DataType = CellValues.Number
                    });
                    rowProveedor.Append(new Cell
                    {
                        CellValue = new CellValue(proveedor.TotalImporteProveedor.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                        DataType = CellValues.Number
                    });

                    sheetData.AppendChild(rowProveedor);
                }
            }

            // ApplyGenericFormat is not called here, so the first row stays unformatted and has no
            // filter.
            workbookPart.Workbook.Save();
        }
        ms.Seek(0, SeekOrigin.Begin);
        return ms.ToArray();
    }


    // ------------------------------------------------------------------------------------
    // 2) Pivote "dinámico" sin agrupación (filas individuales)
    // ------------------------------------------------------------------------------------
    public static byte[] CreateDynamic(IEnumerable<ReportingDTO> data)
    {
        // Writes one flat row per record, in input order: Gastos, Proveedor, Gasto, Año and
        // Importe, under a single header row. No grouping, sorting, column width or header format
        // is applied.
        using var ms = new MemoryStream();
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            SheetData sheetData = new SheetData();
            // Passing sheetData to the Worksheet constructor makes it the worksheet's child in one
            // step, with the same result as the Append used in the other methods.
            worksheetPart.Worksheet = new Worksheet(sheetData);

            Sheets sheets = document.WorkbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheetExcel = new Sheet()
            {
                Id = document.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = "Report"
            };
            sheets.Append(sheetExcel);

            // CABECERA 
            Row headerRow = new Row();
            sheetData.AppendChild(headerRow);
            headerRow.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.CANTIDAD_GASTOS) });
            headerRow.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.PROVEEDOR) });
            headerRow.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.GASTOS) });
            headerRow.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.AÑO) });
            headerRow.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue(LanguageService.IMPORTE) });
            foreach (var row in data)
            {
                // headerRow is reused as the variable for each data row. The header row already
                // appended is not changed afterwards.
                headerRow = new Row();
                // Fila a fila, sin agrupar
                headerRow.Append(new Cell
                {
                    CellValue = new CellValue(row.Gastos.ToString()),
                    DataType = CellValues.Number
                });
                headerRow.Append(new Cell
                {
                    CellValue = new CellValue(row.Proveedor),
                    DataType = CellValues.String
                });
                headerRow.Append(new Cell
                {
                    CellValue = new CellValue(row.Gasto),
                    DataType = CellValues.String
                });
                headerRow.Append(new Cell
                {
                    CellValue = new CellValue(row.Año.ToString()),
                    DataType = CellValues.Number
                });
                // Importe uses InvariantCulture for a dot decimal separator; the other numeric
                // cells here use the default ToString.
                headerRow.Append(new Cell
                {
                    CellValue = new CellValue(row.Importe.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    DataType = CellValues.Number
                });

                sheetData.AppendChild(headerRow);
            }

            workbookPart.Workbook.Save();
        }
        // ToArray ignores the stream position, so the whole package is returned even without
        // rewinding first.
        return ms.ToArray();
    }
}
