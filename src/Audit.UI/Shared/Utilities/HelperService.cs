/*
 * Shared helpers for the UI pages. SendRequest posts the scoped Filter and three flags as JSON and
 * reads back a JSON array, throwing with the response text when the status is a failure.
 * ManageAuth runs IsLogged first, which sends a user who is not signed in to Login, and only then
 * loads that user's permissions for the page's predicate. The remaining helpers format numbers,
 * currencies and month names, and handle DevExpress grid row and summary events.
 */
using System.Globalization;
using System.Text;
using Audit.Model.DTOs;
using Audit.UI.Services;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Newtonsoft.Json;

namespace Audit.UI.Shared.Utilities;

public static class HelperService
{
    /// <summary>
    /// es-ES uses dots for thousands and a comma for decimals, so ApplyNumberFormat(1234.5m) gives
    /// "1.234,50".
    /// </summary>
    private static readonly CultureInfo NumberCulture = new("es-ES");

    /// <summary>
    /// Indexed by month minus one; each entry is a key for LanguageService, not display text.
    /// </summary>
    private static readonly string[] MonthKeys =
    {
        "ENERO", "FEBRERO", "MARZO", "ABRIL", "MAYO", "JUNIO",
        "JULIO", "AGOSTO", "SEPTIEMBRE", "OCTUBRE", "NOVIEMBRE", "DICIEMBRE"
    };

    public static readonly Dictionary<string, string> currencySymbol = new()
    {
        ["EUR"] = "€", ["USD"] = "$", ["GBP"] = "£", ["JPY"] = "¥", ["CHF"] = "CHF", ["MXN"] = "$"
    };

    /// <summary>Posts the filter to the back end and reads the JSON array it answers.</summary>
    public static async Task<IEnumerable<T>> SendRequest<T>(HttpClient client, string url, Filter filter,
        bool onlyIssues = false, bool ivaService = false, bool nacional = false)
    {
        var body = JsonConvert.SerializeObject(new
        {
            customers = filter.customers,
            desde = filter.Desde,
            hasta = filter.Hasta,
            employee = filter.Employee,
            incidenceId = filter.incidenceID,
            onlyIssues,
            ivaService,
            nacional
        });
        using var response = await client.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"));
        var json = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            // The status code travels on the exception, and the message carries the raw response
            // body.
            throw new HttpRequestException($"Error en {url}: {json}", null, response.StatusCode);
        }
        // A body of JSON null gives an empty sequence instead of null.
        return JsonConvert.DeserializeObject<IEnumerable<T>>(json) ?? Enumerable.Empty<T>();
    }

    /// <summary>Sends a user who is not signed in to Login; otherwise answers the page's permission.</summary>
    public static async Task<bool> ManageAuth(AuthenticationState state, Func<UserDTO.PERMISOS, bool> permission,
        NavigationManager navigation, UserInfoService userInfoService)
    {
        // Permissions are fetched only once the user is known to be signed in; a missing user or a
        // missing permission set counts as denied.
        if (!IsLogged(state, navigation)) return false;
        var user = await userInfoService.GetUserInfoAsync();
        return user?.Permisos != null && permission(user.Permisos);
    }

    public static bool IsLogged(AuthenticationState state, NavigationManager navigation)
    {
        if (state?.User?.Identity?.IsAuthenticated == true) return true;
        navigation.NavigateTo("Login");
        return false;
    }

    /// <summary>
    /// A null value prints as "0,00".
    /// </summary>
    public static string ApplyNumberFormat(decimal? value) => (value ?? 0).ToString("#,##0.00", NumberCulture);

    /// <summary>
    /// A known code gives its symbol. An unknown code comes back unchanged ("ARS" stays "ARS"), and
    /// null gives the euro sign.
    /// </summary>
    public static string DivisaFormat(string divisa) =>
        divisa != null && currencySymbol.TryGetValue(divisa, out var symbol) ? symbol : divisa ?? currencySymbol["EUR"];

    /// <summary>
    /// month must be 1 to 12; any other value throws IndexOutOfRangeException.
    /// </summary>
    public static string GetTranslatedMonthName(int month) => LanguageService.GetLocalizedString(MonthKeys[month - 1]);

    /// <summary>Copies the members that the two types share by name.</summary>
    public static T ConvertTo<T>(object source) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));

    public static void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
    {
        // Odd visible indexes 1, 3, 5 and so on get alt-item, so every second data row is striped.
        if (e.ElementType == GridElementType.DataRow && e.VisibleIndex % 2 == 1)
        {
            e.CssClass = "alt-item";
        }
    }

    public static void OnSummaryDisplayText(GridCustomizeSummaryDisplayTextEventArgs e)
    {
        if (e.Value == null) return;
        // Counts show LanguageService.TOTAL, a colon and the count. Decimal or double totals use
        // the es-ES number format, and other values keep their ToString text.
        e.DisplayText = e.Item.SummaryType == GridSummaryItemType.Count ? $"{LanguageService.TOTAL}: {e.Value}"
            : e.Value is decimal or double ? ApplyNumberFormat(Convert.ToDecimal(e.Value))
            : e.Value.ToString();
    }
}
