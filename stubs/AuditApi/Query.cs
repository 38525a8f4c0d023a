// Stand-in back end: the filter that the client posts, read under each of the names its services use,
// and the rows it selects.
using System.Text.Json;

namespace AuditApi;

public class QueryFilter
{
    public List<int> Customers { get; set; } = new();
    public DateTime Desde { get; set; } = DateTime.MinValue;
    public DateTime Hasta { get; set; } = DateTime.MaxValue;
    public string Employee { get; set; }
    public int IncidenceId { get; set; }
    public bool OnlyIssues { get; set; }
    public bool IvaService { get; set; }
    public bool Nacional { get; set; }

    public static async Task<QueryFilter> Read(HttpRequest request)
    {
        using var doc = await JsonDocument.ParseAsync(request.Body);
        var root = doc.RootElement;
        JsonElement? Get(params string[] names)
        {
            foreach (var p in root.EnumerateObject())
                if (names.Any(n => string.Equals(n, p.Name, StringComparison.OrdinalIgnoreCase)) && p.Value.ValueKind != JsonValueKind.Null)
                    return p.Value;
            return null;
        }
        var filter = new QueryFilter();
        if (Get("customers", "FilterCustomers") is { ValueKind: JsonValueKind.Array } customers)
            filter.Customers = customers.EnumerateArray().Select(c => c.GetInt32()).ToList();
        if (Get("desde") is { } desde) filter.Desde = desde.GetDateTime().Date;
        if (Get("hasta") is { } hasta) filter.Hasta = hasta.GetDateTime().Date.AddDays(1).AddTicks(-1);
        filter.Employee = Get("employee")?.GetString();
        filter.IncidenceId = Get("incidenceId", "issueId")?.GetInt32() ?? 0;
        filter.OnlyIssues = Get("onlyIssues", "issuesOnly")?.GetBoolean() ?? false;
        filter.IvaService = Get("ivaService")?.GetBoolean() ?? false;
        filter.Nacional = Get("nacional")?.GetBoolean() ?? false;
        return filter;
    }

    public bool EmployeeMatches(string name) =>
        string.IsNullOrWhiteSpace(Employee) || (name ?? "").Contains(Employee.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>The companies asked for that belong to the user's group.</summary>
    public HashSet<int> Companies(Store store, User user) =>
        store.Companies.Where(c => c.IdGrupo == user.IdGrupo && Customers.Contains(c.Id)).Select(c => c.Id).ToHashSet();

    /// <summary>The tickets of the asked companies and dates, of the employee asked, with the incidence asked and,
    /// when only issues are asked, with any incidence.</summary>
    public List<Ticket> Tickets(Store store, User user, bool? onlyIssues = null)
    {
        var companies = Companies(store, user);
        return store.Tickets.Where(t => companies.Contains(t.IdCliente) && t.Fecha >= Desde && t.Fecha <= Hasta
                && EmployeeMatches(t.Empleado)
                && (IncidenceId <= 0 || t.Incidencias.Contains(IncidenceId))
                && (!(onlyIssues ?? OnlyIssues) || t.Incidencias.Count > 0))
            .OrderBy(t => t.Fecha).ThenBy(t => t.Id).ToList();
    }

    /// <summary>The VAT invoices whose tickets the filter selects, domestic or international by the supplier's country.</summary>
    public List<Invoice> Invoices(Store store, User user)
    {
        var ids = Tickets(store, user).Where(t => t.IdFactura != null).Select(t => t.IdFactura.Value).ToHashSet();
        return store.Invoices.Where(i => ids.Contains(i.Id) && (store.Supplier(i.IdProveedor).IdPais == 0) == Nacional)
            .OrderBy(i => i.Fecha).ToList();
    }
}
