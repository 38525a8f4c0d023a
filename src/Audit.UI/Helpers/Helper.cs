/*
 * Extension and static helpers for type inspection, text-based type guessing, euro currency
 * formatting and classifying a DocumentDTO by the codes in its idIncidencias collection.
 */
using System;
using System.Linq;

public static class Helper {
    /// <summary>
    /// Each check passes only for that exact type, so nullable numerics such as int? give false,
    /// and a null type also gives false instead of throwing.
    /// </summary>
    public static bool IsNumericType(this Type type) {
        return typeof(Byte).IsAssignableFrom(type)      ||
                typeof(SByte).IsAssignableFrom(type)    ||
                typeof(Int16).IsAssignableFrom(type)    ||
                typeof(UInt16).IsAssignableFrom(type)   ||
                typeof(Int32).IsAssignableFrom(type)    ||
                typeof(UInt32).IsAssignableFrom(type)   ||
                typeof(Int64).IsAssignableFrom(type)    ||
                typeof(UInt64).IsAssignableFrom(type)   ||
                typeof(Single).IsAssignableFrom(type)   ||
                typeof(Double).IsAssignableFrom(type)   ||
                typeof(Decimal).IsAssignableFrom(type);
    }
    
    /// <summary>
    /// Parsers run from narrowest to widest using the current culture, so "42" is int, "3000000000"
    /// overflows int and becomes double, and "true" is bool; null input fails every parser and
    /// yields string.
    /// </summary>
    public static Type DetermineType(this string input) {
        // Intentar analizar como entero
        if (int.TryParse(input, out _))
            return typeof(int);
            
        // Intentar analizar como doble
        if (double.TryParse(input, out _))
            return typeof(double);
            
        // Intentar analizar como fecha
        if (DateTime.TryParse(input, out _))
            return typeof(DateTime);
            
        // Intentar analizar como booleano
        if (bool.TryParse(input, out _))
            return typeof(bool);
            
        // Si no se puede analizar, asumir que es una cadena
        return typeof(string);
    }

    /// <summary>
    /// A fresh es-ES culture is built on each call, so separators and symbol placement come from
    /// es-ES while the symbol is forced to "€".
    /// </summary>
    public static string FormatCurrency(decimal amount) {
        var culture = new System.Globalization.CultureInfo("es-ES");
        culture.NumberFormat.CurrencySymbol = "€";
        return string.Format(culture, "{0:C}", amount);
    }
    
    public static bool esAudit(Audit.Model.DTOs.DocumentDTO doc) {
        // A null collection yields false; the byte? cast makes Contains match the collection's
        // element type.
        return doc.idIncidencias != null && doc.idIncidencias.Contains((byte?)3);
    }

    public static bool esDuplicado(Audit.Model.DTOs.DocumentDTO doc) {
        // True when either code 2 or code 21 is present.
        return doc.idIncidencias != null && (doc.idIncidencias.Contains((byte?)2) || doc.idIncidencias.Contains((byte?)21));
    }
}
