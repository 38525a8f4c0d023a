/*
 * Three property markers for export that only hold data: one leaves a property out, one gives its
 * column header, and one names a cell style as text, such as DecimalCellFormatIndex.
 */
namespace Audit.Model;

/// <summary>Attributes that ExcelHelper reads from a DTO's properties when it writes a sheet.</summary>
public static class ExcelExportHelper
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcludeFromExcelAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class ExcelColumnNameAttribute : Attribute
    {
        public ExcelColumnNameAttribute(string name) => Name = name;
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ExcelApplyStyleAttribute : Attribute
    {
        public ExcelApplyStyleAttribute(string styleName) => StyleName = styleName;
        public string StyleName { get; }
    }
}
