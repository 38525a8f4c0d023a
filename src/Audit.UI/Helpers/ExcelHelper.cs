/*
 * Builds Excel workbooks in memory with the Open XML SDK. DefinirEstilos writes a stylesheet with
 * bold, date, aligned and numeric cell formats and returns the positions of four of them.
 * CreateGeneric<T>.Create calls it first, turns each exported public property of T into a bold,
 * autofiltered header column and each item of the data into a row, picking a cell type and style
 * per value, and returns the saved package as bytes. Column widths come from the longest text per
 * column. ApplyWidth sizes columns the same way for a SheetData that is already filled, scaled by
 * a caller-supplied factor.
 */
using System.Collections;
using System.Reflection;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Audit.Model;
using Path = System.IO.Path;

public static class ExcelHelper
{
    // Función para obtener el nombre de la columna dado su índice
    private static string GetColumnName(int columnIndex)
    {
        int dividend = columnIndex;
        string columnName = string.Empty;

        while (dividend > 0)
        {
            int modulo = (dividend - 1) % 26;
            char letter = Convert.ToChar(65 + modulo);
            columnName = letter + columnName;
            // Subtracting modulo before dividing removes the letter just written; for 26, modulo
            // is 25 giving Z and dividend becomes 0, ending the loop.
            dividend = (dividend - modulo) / 26;
        }

        return columnName;
    }
    /// <summary>
    /// Adds a new styles part and builds its stylesheet from empty; because cells refer to formats
    /// by position, the order of every Append below fixes the indices that Create's header cells
    /// and the returned StyleIndices depend on.
    /// </summary>
    public static StyleIndices DefinirEstilos(WorkbookPart workbookPart)
    {
        var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
        stylesPart.Stylesheet = new Stylesheet();

        // Crear y definir un estilo de fuente en negrita
        var fonts = new Fonts();

        // Fuente normal (índice 0)
        var font = new Font();
        // Font 0 is the plain font; the bold font must stay at position 1 because boldFormat
        // refers to it by FontId = 1.
        fonts.Append(font);

        // Fuente en negrita (índice 1)
        var boldFont = new Font(new Bold());
        fonts.Append(boldFont);

        stylesPart.Stylesheet.Fonts = fonts;

        // Otros elementos requeridos como Fills, Borders, etc.
        stylesPart.Stylesheet.Fills = new Fills(new Fill());

        stylesPart.Stylesheet.Borders = new Borders(new Border());

        var cellFormats = new CellFormats( new CellFormat()); // Estilo base
        // Cell format 1 is bold text; Create hard-codes StyleIndex 1 for header cells, so this
        // must remain the second format appended.
        var boldFormat = new CellFormat { FontId = 1, ApplyFont = true };
        cellFormats.Append(boldFormat);

        stylesPart.Stylesheet.CellFormats = cellFormats;

        // A new Stylesheet has no NumberingFormats, so this branch always runs here and starts the
        // element with its Count attribute at 0.
        if (stylesPart.Stylesheet.NumberingFormats == null)
        {
            stylesPart.Stylesheet.NumberingFormats = new NumberingFormats();
            stylesPart.Stylesheet.NumberingFormats.Count = UInt32Value.FromUInt32((uint)0);
        }

        // Count() is the LINQ count of child elements, not the Count attribute; with no children
        // yet this gives 0 + 100 = 100, the id used for dd/MM/yyyy.
        var lastNumberingFormat = (uint)stylesPart.Stylesheet.NumberingFormats.Count() + 100U;

        // Crear formato numérico personalizado dd/MM/yyyy
        var customNumberFormatDate = new NumberingFormat()
        {
            NumberFormatId = lastNumberingFormat, // Usamos este número para el formato de fecha dd/mm/yyyy
            FormatCode = StringValue.FromString("dd/MM/yyyy") // Formato de fecha
        };
        stylesPart.Stylesheet.NumberingFormats.Append(customNumberFormatDate);
        // The Count attribute is kept in step by hand, since appending a child does not change an
        // attribute.
        stylesPart.Stylesheet.NumberingFormats.Count++;

        // Crear estilo de celda para dd/MM/yyyy
        var cellFormats2 = stylesPart.Stylesheet.CellFormats;
        var customCellFormatDate = new CellFormat
        {
            NumberFormatId = lastNumberingFormat,
            ApplyNumberFormat = true
        };
        // Cell format 2 shows values with number format id 100.
        cellFormats2.Append(customCellFormatDate);

        // Crear formato para horizontal left (alineación izquierda)
        var hLeftCellFormat = new CellFormat
        {
            ApplyAlignment = true,
            Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left },
            NumberFormatId = lastNumberingFormat,
            ApplyNumberFormat = true
        };
        // Cell format 3 is the same date format, left-aligned.
        cellFormats2.Append(hLeftCellFormat);

        // Añadir formato numFmtId = 4
        var custom4numberingFormat = new CellFormat
        {
            ApplyNumberFormat = true,
            NumberFormatId = 0x00000004
        };
        // Cell format 4 uses built-in number format id 4, so no NumberingFormat entry is added for
        // it.
        cellFormats2.Append(custom4numberingFormat);

        // Crear formato para horizontal center (alineación centrada)
        var hCenterCellFormat = new CellFormat
        {
            ApplyAlignment = true,
            Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Center },
            NumberFormatId = lastNumberingFormat,
            ApplyNumberFormat = true
        };
        cellFormats2.Append(hCenterCellFormat);
        // After six appends (positions 0 to 5) this is 5, the centered date format; cellFormats
        // and cellFormats2 are the same element, so the count covers formats added through either
        // name.
        var centeredTextFormatindex = cellFormats.Count() - 1;

        // One child exists now (id 100), so the format code 0 gets id 1.
        var number = Convert.ToInt32(stylesPart.Stylesheet.NumberingFormats.Count());
        // Crear formato numérico personalizado 0
        var customNumberFormatZero = new NumberingFormat()
        {
            NumberFormatId = (uint)number,
            FormatCode = StringValue.FromString("0")
        };
        stylesPart.Stylesheet.NumberingFormats.Append(customNumberFormatZero);
        stylesPart.Stylesheet.NumberingFormats.Count++;

        // Crear estilo de celda para 0
        var customcellFormatZeroLeft = new CellFormat
        {
            ApplyAlignment = true,
            Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.Left },
            NumberFormatId = (uint)number,
            ApplyNumberFormat = true
        };
        cellFormats.Append(customcellFormatZeroLeft);
        // Position 6: left-aligned whole numbers using id 1.
        var longNumberFormatIndex = cellFormats.Count() - 1;

        // Two children exist now, so 0.00 gets id 2 and its cell format lands at position 7.
        number = (int)stylesPart.Stylesheet.NumberingFormats.Count();
        // Crear formato numérico personalizado 0,00
        var customNumberFormatZeroDecimal = new NumberingFormat()
        {
            NumberFormatId = (uint)number,
            FormatCode = StringValue.FromString("0.00")
        };
        stylesPart.Stylesheet.NumberingFormats.Append(customNumberFormatZeroDecimal);
        stylesPart.Stylesheet.NumberingFormats.Count++;

        // Crear estilo de celda para 0,00
        var customcellFormatZeroDecimal = new CellFormat
        {
            ApplyAlignment = false,
            NumberFormatId = (uint)number,
            ApplyNumberFormat = true
        };
        cellFormats.Append(customcellFormatZeroDecimal);

        var decimalCellFormatIndex = cellFormats.Count() - 1;

        // Position 8, returned as StringFormatIndex, reuses date format id 100 with General
        // alignment.
        var customcellFormatDefault = new CellFormat
        {
            NumberFormatId = lastNumberingFormat,
            ApplyNumberFormat = true,
            ApplyAlignment = true,
            Alignment = new Alignment { Horizontal = HorizontalAlignmentValues.General }
        };
        cellFormats.Append(customcellFormatDefault);
        var stringFormatIndex = cellFormats.Count() - 1;
        stylesPart.Stylesheet.CellFormats = cellFormats; // Asignar los formatos actualizados
        // Save writes the stylesheet into its part; the indices returned below are the positions
        // traced above: 5, 6, 7 and 8.
        stylesPart.Stylesheet.Save();
        return new StyleIndices
        {
            CenteredTextFormatIndex = (uint)centeredTextFormatindex,
            LongNumberFormatIndex = (uint)longNumberFormatIndex,
            DecimalCellFormatIndex = (uint)decimalCellFormatIndex,
            StringFormatIndex = (uint)stringFormatIndex
        };
    }

    // Estructura para almacenar índices de estilo
    public struct StyleIndices
    {

        /// <summary>
        /// Each field is a zero-based position in CellFormats, copied into Cell.StyleIndex by
        /// Create according to an ExcelApplyStyle attribute name.
        /// </summary>
        public uint CenteredTextFormatIndex;
        public uint LongNumberFormatIndex;
        public uint DecimalCellFormatIndex;
        public uint StringFormatIndex;
    }
    /// <summary>
    /// Gives each column a custom width equal to the longest CellValue text at that position times
    /// wXtra; a longest text of 10 characters with wXtra 1.5 gives 15. Cells are matched by their
    /// position in the row, not their cell reference, so a row that skips cells shifts later values
    /// into earlier columns. Every cell needs a CellValue.
    /// </summary>
    public static void ApplyWidth(SheetData sheetData, WorksheetPart worksheetPart, double wXtra)
    {
        // Crear un diccionario para almacenar los anchos de las columnas
        Dictionary<int, double> columnWidths = new Dictionary<int, double>();

        // Recorre cada columna e filas
        foreach (var row in sheetData.Elements<Row>())
        {
            int columnIndex = 0;
            foreach (var cell in row.Elements<Cell>())
            {
                var contentLength = cell.CellValue.Text.Length; // Ajusta según la propiedad relevante
                                                                // Actualiza el ancho de la columna si es mayor que el valor actual
                if (!columnWidths.ContainsKey(columnIndex))
                {
                    columnWidths[columnIndex] = contentLength;
                }
                else if (contentLength > columnWidths[columnIndex])
                {
                    columnWidths[columnIndex] = contentLength;
                }

                columnIndex++;
            }
        }

        // Crea un objeto Columns para establecer los anchos de las columnas en la hoja de cálculo
        Columns columns = new Columns();
        // Agrega los anchos de las columnas al objeto Columns multiplicados por el factor wXtra
        foreach (var kvp in columnWidths)
        {
            double crmarginWidth = kvp.Value * wXtra;
            Column column = new Column()
            {
                Min = (uint)(kvp.Key + 1),
                Max = (uint)(kvp.Key + 1),
                Width = crmarginWidth,
                CustomWidth = true
            };
            columns.Append(column);
        }

        // Agrega las columnas a la hoja de cálculo
        worksheetPart.Worksheet.InsertAt(columns, 0);
    }

    public static class CreateGeneric<T>
    {
        /// <summary>
        /// Returns the bytes of a one-sheet workbook built in a MemoryStream. data is enumerated
        /// twice, once to size columns and once to write rows, so a lazily produced sequence must
        /// yield the same items both times. isDaldanexInter only changes header text; null behaves
        /// like false.
        /// </summary>
        public static byte[] Create(IEnumerable<T> data, bool? isDaldanexInter = false)
        {
            var stream = new MemoryStream();
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();

                // Llama a DefinirEstilos y obtén los índices
                var styleIndices = DefinirEstilos(workbookPart);

                WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                SheetData sheetData = new SheetData();
                worksheetPart.Worksheet = new Worksheet(sheetData);

                Sheets sheets = workbookPart.Workbook.AppendChild(new Sheets());
                // The only sheet links to worksheetPart through its relationship id, with a fixed
                // id and name.
                Sheet sheet = new Sheet()
                {
                    Id = workbookPart.GetIdOfPart(worksheetPart),
                    SheetId = 1,
                    Name = "Sheet1"
                };
                sheets.Append(sheet);

                Row headerRow = new Row();

                // Cabeceras
                var headers = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => !Attribute.IsDefined(p, typeof(ExcelExportHelper.ExcludeFromExcelAttribute)))
                    .OrderBy(p => p.MetadataToken)
                    .ToList();

                List<string> columHeaders = new List<string>();
                // Índices de columna para inter (60 y concur)
                HashSet<int> colInter = new HashSet<int>() { 13 };
                // Positions are zero-based, so the suffixes land on columns N, P and R; if T has
                // fewer properties the sets never match.
                HashSet<int> colConcur = new HashSet<int>() { 15, 17 };

                // Columns follow headers, which excludes properties marked ExcludeFromExcel and is
                // sorted by MetadataToken because reflection does not guarantee the order
                // GetProperties returns; every later loop walks headers in this same order.
                for (int columIndex = 0; columIndex < headers.Count; columIndex++)
                {
                    var header = headers[columIndex];
                    var displayNameAttribute = header.GetCustomAttribute<ExcelExportHelper.ExcelColumnNameAttribute>();
                    // The attribute's Name, or the property name when there is none, is passed
                    // through localization before use.
                    var cellValue = LanguageService.GetLocalizedString(displayNameAttribute?.Name ?? header.Name);
                    if (isDaldanexInter == true && colInter.Contains(columIndex))
                    {
                        cellValue += " 60dias";
                    }
                    else if (isDaldanexInter == true && colConcur.Contains(columIndex))
                    {
                        cellValue += " Concur";
                    }
                    columHeaders.Add(cellValue);

                    // StyleIndex 1 is the bold format that DefinirEstilos appends second.
                    Cell cell = new Cell
                    {
                        DataType = CellValues.String,
                        CellValue = new CellValue(cellValue),
                        StyleIndex = 1 // Aplica el estilo con ID 1 (personalizado con fuente en negrita) //0=default
                    };
                    headerRow.AppendChild(cell);
                }

                // Aplicar autofiltro
                string autofilterRange = $"A1:{GetColumnName(columHeaders.Count)}1";
                // The range spans row 1 from A to the last header column, e.g. five headers give
                // A1:E1. The AutoFilter is appended after SheetData, where the worksheet schema
                // expects it.
                var autoFilter = new AutoFilter { Reference = autofilterRange };
                worksheetPart.Worksheet.Append(autoFilter);

                // SheetData is already attached to the worksheet, so appending the header row now
                // still makes it the first row.
                sheetData.AppendChild(headerRow);

                // Verificando los anchos de las columnas
                var columnWidths = new Dictionary<int, double>();

                // Obtiene el ancho máximo para cada columna en base al contenido tanto de las cabeceras como de las filas
                // Obtener anchos de columnas basados en cabeceras
                for (int i = 0; i < columHeaders.Count; i++)
                {
                    // Widths start at the header text length, so no column is narrower than its
                    // header.
                    columnWidths[i] = columHeaders[i].Length;
                }

                // Iterar sobre los datos para obtener el ancho máximo de cada columna
                foreach (var item in data)
                {
                    int columnIndex = 0;
                    foreach (var header in headers)
                    {
                        var cellValue = header.GetValue(item);
                        // Length is taken from the raw ToString text, so booleans, dates and links
                        // are measured before they become Sí/No, dd/MM/yyyy or a formula; null
                        // counts as 0.
                        int contentLength = cellValue?.ToString().Length ?? 0;

                        if (contentLength > columnWidths[columnIndex])
                        {
                            columnWidths[columnIndex] = contentLength;
                        }
                        columnIndex++;
                    }
                }

                // Crear y establecer los anchos de columna
                var columns = new Columns();
                foreach (var kvp in columnWidths)
                {
                    // A longest text of 20 characters gives 20 * 1.2 + 5 = 29.
                    double crmarginWidth = kvp.Value * 1.2 + 5;
                    Column column = new Column()
                    {
                        Min = new UInt32Value((uint)(kvp.Key + 1)),
                        Max = new UInt32Value((uint)(kvp.Key + 1)),
                        Width = crmarginWidth,
                        CustomWidth = true
                    };
                    columns.Append(column);
                }

                // Inserting at position 0 puts Columns before SheetData, as the worksheet schema
                // requires.
                worksheetPart.Worksheet.InsertAt(columns, 0);

                foreach (var item in data)
                {
                    Row row = new Row();
                    int columnIndex = 0;
                    foreach (var header in headers)
                    {
                        var cellValue = header.GetValue(item);
                        Cell cell = new Cell();

                        var styleAttribute = header.GetCustomAttribute<ExcelExportHelper.ExcelApplyStyleAttribute>();
                        // Only these four names pick a style; any other name, or no attribute,
                        // leaves StyleIndex unset so the cell uses format 0.
                        if (styleAttribute != null)
                        {
                            if (styleAttribute.StyleName == "CenteredTextFormatIndex")
                            {
                                cell.StyleIndex = (UInt32Value)styleIndices.CenteredTextFormatIndex;
                            }
                            else if (styleAttribute.StyleName == "LongNumberFormatIndex")
                            {
                                cell.StyleIndex = (UInt32Value)styleIndices.LongNumberFormatIndex;
                            }
                            else if (styleAttribute.StyleName == "DecimalCellFormatIndex")
                            {
                                cell.StyleIndex = (UInt32Value)styleIndices.DecimalCellFormatIndex;
                            }
                            else if (styleAttribute.StyleName == "StringFormat")
                            {
                                cell.StyleIndex = (UInt32Value)styleIndices.StringFormatIndex;
                            }
                        }

                        if (cellValue != null)
                        {
                            try
                            {
                                // Text that is a well-formed absolute URI becomes a HYPERLINK
                                // formula showing the URI itself, with an external relationship
                                // added to the worksheet part.
                                if (cellValue != null && Uri.IsWellFormedUriString(cellValue.ToString(), UriKind.Absolute))
                                {
                                    worksheetPart.AddHyperlinkRelationship(new Uri(cellValue.ToString()), true);
                                    cell.CellFormula = new CellFormula($"HYPERLINK(\"{cellValue}\", \"{cellValue}\")");
                                    cell.CellValue = new CellValue();
                                    cell.DataType = new EnumValue<CellValues>(CellValues.String);
                                }
                                else if (typeof(bool).IsAssignableFrom(Helper.DetermineType(cellValue.ToString())))
                                {
                                    // The type is judged by Helper.DetermineType on the text, but
                                    // the cast is on the object itself; if the property is not
                                    // really a bool the cast throws and the catch writes the plain
                                    // text.
                                    cell.DataType = CellValues.String;
                                    cell.CellValue = new CellValue((bool)cellValue ? "Sí" : "No");
                                }
                                else if (typeof(DateTime).IsAssignableFrom(Helper.DetermineType(cellValue.ToString())))
                                {
                                    cell.DataType = CellValues.String;
                                    // Dates are written as text, not date serials, so the sheet
                                    // shows dd/MM/yyyy whatever style the cell has; a failing cast
                                    // again falls to the catch.
                                    cell.CellValue = new CellValue(((DateTime)cellValue).ToString("dd/MM/yyyy")); // Cambia el formato según tus necesidades                       
                                }
                                else if (Helper.IsNumericType(Helper.DetermineType(cellValue.ToString())) && styleAttribute?.StyleName != "StringFormat")
                                {
                                    // Numbers become numeric cells unless the column asks for
                                    // StringFormat, in which case they fall through to text.
                                    cell.DataType = CellValues.Number;
                                    cell.CellValue = new CellValue(Convert.ToDecimal(cellValue));
                                }
                                else
                                {
                                    cell.DataType = CellValues.String;
                                    cell.CellValue = new CellValue(cellValue.ToString());
                                }
                            }
                            catch
                            {
                                // Any exception in the branches above, such as a failed cast or
                                // Convert.ToDecimal, ends here with the value's text.
                                cell.DataType = CellValues.String;
                                cell.CellValue = new CellValue(cellValue.ToString());
                            }
                        }
                        else
                        {
                            // Null values still get an empty string cell, so every row has one
                            // cell per header.
                            cell.DataType = CellValues.String; // Configura el tipo de datos de la celda como una cadena
                            cell.CellValue = new CellValue(string.Empty);
                        }

                        row.AppendChild(cell);
                        columnIndex++;
                    }

                    sheetData.AppendChild(row);
                }
                workbookPart.Workbook.Save();
                // Disposing the document writes the package into the MemoryStream; it must come
                // before ToArray, or the returned bytes would not hold the finished workbook.
                document.Dispose();

                return stream.ToArray();
            }
        }
    }
}
