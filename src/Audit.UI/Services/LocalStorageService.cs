/*
 * Wraps the browser's localStorage through Blazor JS interop and holds default grid layouts as
 * JSON text. Each of the three async methods passes a key, and for the setter a value, to the
 * matching localStorage function through the injected runtime. Every exception is swallowed, so a
 * failed read yields an empty string and a failed write or removal passes silently. The layout
 * constants are plain strings that can be passed as values to the setter. They all share one
 * shape: a LayoutKey, then a Layout holding PageSize and an ordered Columns array.
 */
using Microsoft.JSInterop;

namespace Audit.UI.Services;

public class LocalStorageService
{
    /// <summary>
    /// JS runtime passed to the constructor; every storage call goes through it.
    /// </summary>
    private IJSRuntime _js;
    /// <summary>
    /// Layout for the national invoice grid with eleven columns in array order; Proveedor carries
    /// MinWidth instead of Width, and Divisa is the only entry marked Visible false.
    /// </summary>
    public const string DefaultConfigDocsNacional = @"{
  ""LayoutKey"": ""LayoutDocsNacional"",
  ""Layout"": {
    ""PageSize"": 12,
    ""Columns"": [
      {
        ""Width"": ""66"",
        ""FieldName"": ""RecupIvaDTO""
      },
      {
        ""Width"": ""108"",
        ""FieldName"": ""IdFactura""
      },
      {
        ""MinWidth"": ""136"",
        ""FieldName"": ""Proveedor""
      },
      {
        ""Width"": ""220"",
        ""FieldName"": ""TipoProveedor""
      },
      {
        ""Width"": ""138"",
        ""FieldName"": ""PaisProveedor""
      },
      {
        ""Width"": ""166"",
        ""FieldName"": ""Referencia""
      },
      {
        ""Width"": ""115"",
        ""FieldName"": ""FacturaFecha""
      },
      {
        ""Width"": ""160"",
        ""FieldName"": ""CuotaIVA""
      },
      {
        ""Width"": ""107"",
        ""FieldName"": ""Importe""
      },
      {
        ""Visible"": false,
        ""Width"": ""110"",
        ""FieldName"": ""Divisa""
      },
      {
        ""Width"": ""84"",
        ""FieldName"": ""id""
      }
    ]
  }
}";
    /// <summary>
    /// Text is identical to DefaultConfigDocsNacional, LayoutKey value included.
    /// </summary>
    public const string DefaultConfigDocsInter = @"{
  ""LayoutKey"": ""LayoutDocsNacional"",
  ""Layout"": {
    ""PageSize"": 12,
    ""Columns"": [
      {
        ""Width"": ""66"",
        ""FieldName"": ""RecupIvaDTO""
      },
      {
        ""Width"": ""108"",
        ""FieldName"": ""IdFactura""
      },
      {
        ""MinWidth"": ""136"",
        ""FieldName"": ""Proveedor""
      },
      {
        ""Width"": ""220"",
        ""FieldName"": ""TipoProveedor""
      },
      {
        ""Width"": ""138"",
        ""FieldName"": ""PaisProveedor""
      },
      {
        ""Width"": ""166"",
        ""FieldName"": ""Referencia""
      },
      {
        ""Width"": ""115"",
        ""FieldName"": ""FacturaFecha""
      },
      {
        ""Width"": ""160"",
        ""FieldName"": ""CuotaIVA""
      },
      {
        ""Width"": ""107"",
        ""FieldName"": ""Importe""
      },
      {
        ""Visible"": false,
        ""Width"": ""110"",
        ""FieldName"": ""Divisa""
      },
      {
        ""Width"": ""84"",
        ""FieldName"": ""id""
      }
    ]
  }
}";

    /// <summary>
    /// Layout under LayoutDocumentos with seventeen columns; only the first five set a Width, the
    /// rest give just a FieldName, and Divisa and divisaLiq are marked Visible false.
    /// </summary>
    public const string DefaultConfigDocs = @"{
  ""LayoutKey"": ""LayoutDocumentos"",
  ""Layout"": {
    ""PageSize"": 12,
    ""Columns"": [
      {
        ""Width"": ""66"",
        ""FieldName"": ""DocumentDTO""
      },
      {
        ""Width"": ""90"",
        ""FieldName"": ""Revisado""
      },
      {
        ""Width"": ""166"",
        ""FieldName"": ""Liquidacion""
      },
      {
        ""Width"": ""106"",
        ""FieldName"": ""FechaLiquidacion""
      },
      {
        ""Width"": ""98"",
        ""FieldName"": ""Empleado""
      },
      {
        ""FieldName"": ""Gasto""
      },
      {
        ""FieldName"": ""Categoria""
      },
      {
        ""FieldName"": ""Incidencias""
      },
      {
        ""FieldName"": ""FechaTicket""
      },
      {
        ""FieldName"": ""FechaTransaccion""
      },
      {
        ""FieldName"": ""Importe""
      },
      {
        ""Visible"": false,
        ""FieldName"": ""Divisa""
      },
      {
        ""FieldName"": ""Liquidado""
      },
      {
        ""Visible"": false,
        ""FieldName"": ""divisaLiq""
      },
      {
        ""FieldName"": ""Diferencia""
      },
      {
        ""FieldName"": ""Impacto""
      },
      {
        ""FieldName"": ""id""
      }
    ]
  }
}";
    /// <summary>
    /// Layout under LayoutLiquidaciones with twelve columns; only LiquidacionDTO sets a Width and
    /// no column is marked hidden.
    /// </summary>
    public const string DefaultConfigLiq = @"{
  ""LayoutKey"": ""LayoutLiquidaciones"",
  ""Layout"": {
    ""PageSize"": 12,
    ""Columns"": [
      {
        ""Width"": ""66"",
        ""FieldName"": ""LiquidacionDTO""
      },
      {
        ""FieldName"": ""tieneIncidencias""
      },
      {
        ""FieldName"": ""hayComentarios""
      },
      {
        ""FieldName"": ""codigo""
      },
      {
        ""FieldName"": ""empleado_nombre""
      },
      {
        ""FieldName"": ""docs""
      },
      {
        ""FieldName"": ""fecha""
      },
      {
        ""FieldName"": ""i_tickets""
      },
      {
        ""FieldName"": ""i_dietas""
      },
      {
        ""FieldName"": ""i_liquidado""
      },
      {
        ""FieldName"": ""diferencia""
      },
      {
        ""FieldName"": ""i_impacto""
      }
    ]
  }
}";

    /// <summary>
    /// Seventeen columns with PageSize 13 instead of 12, under the same LayoutKey as
    /// DefaultConfigDocs; the last three widths carry a px suffix while the others are bare
    /// numbers.
    /// </summary>
    public const string DefaultConfigAgua = @"{
  ""LayoutKey"": ""LayoutDocumentos"",
  ""Layout"": {
    ""PageSize"": 13,
    ""Columns"": [
      {
        ""Width"": ""75"",
        ""FieldName"": ""FacturaAguaDTO""
      },
      {
        ""Width"": ""92"",
        ""FieldName"": ""Sociedad""
      },
      {
        ""Width"": ""100"",
        ""FieldName"": ""Contrato""
      },
      {
        ""FieldName"": ""Suministro""
      },
      {
        ""FieldName"": ""Referencia""
      },
      {
        ""Width"": ""84"",
        ""FieldName"": ""Fecha""
      },
      {
        ""Width"": ""84"",
        ""FieldName"": ""CIF""
      },
      {
        ""FieldName"": ""Proveedor""
      },
      {
        ""Width"": ""75"",
        ""FieldName"": ""Base""
      },
      {
        ""Width"": ""66"",
        ""FieldName"": ""IVA""
      },
      {
        ""Width"": ""78"",
        ""FieldName"": ""Total""
      },
      {
        ""Width"": ""116"",
        ""FieldName"": ""FechaFra60""
      },
      {
        ""Width"": ""88"",
        ""FieldName"": ""codTienda""
      },
      {
        ""Width"": ""66"",
        ""FieldName"": ""MetrosCubicos""
      },
      {
        ""Width"": ""94px"",
        ""FieldName"": ""FechaInicioPeriodo""
      },
      {
        ""Width"": ""94px"",
        ""FieldName"": ""FechaFinPeriodo""
      },
      {
        ""Width"": ""68px"",
        ""FieldName"": ""Id""
      }
    ]
  }
}";

    public LocalStorageService(IJSRuntime js)
    {
        _js = js;
        InitializeDefaultConfigAsync().ConfigureAwait(false);
    }
    private async Task InitializeDefaultConfigAsync()
    {
    }

    /// <summary>
    /// Reads one value via localStorage.getItem. The browser returns null for an absent key, while
    /// any interop failure is caught and turned into an empty string, so null and empty both mean
    /// nothing usable was read.
    /// </summary>
    public async Task<string> GetLocalStorageItemAsync(string key)
    {
        try
        {
            return await _js.InvokeAsync<string>("localStorage.getItem", key);
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Stores value under key via localStorage.setItem, replacing any earlier value; exceptions are
    /// swallowed, so the caller gets no signal when the write did not happen.
    /// </summary>
    public async Task SetLocalStorageItemAsync(string key, string value)
    {
        try
        {
            await _js.InvokeVoidAsync("localStorage.setItem", key, value);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Deletes key via localStorage.removeItem, which does nothing for a key that is not present;
    /// exceptions are swallowed as in the other two methods.
    /// </summary>
    public async Task RemoveLocalStorageItemAsync(string key)
    {
        try
        {
            await _js.InvokeVoidAsync("localStorage.removeItem", key);
        }
        catch { }
    }
}
