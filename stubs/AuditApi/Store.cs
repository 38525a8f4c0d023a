// Stand-in back end: the in-memory data, loaded at start from the data file.
using System.Text.Json;

namespace AuditApi;

public class Group { public int Id { get; set; } public string Nombre { get; set; } public bool Inter { get; set; } }
public class Company { public int Id { get; set; } public string Nombre { get; set; } public int IdGrupo { get; set; } }

public class User
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public string Usuario { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string Rol { get; set; }
    public int IdGrupo { get; set; }
    public string Divisa { get; set; }
    public DateTime FechaRegistro { get; set; }
    public Dictionary<string, bool> Permisos { get; set; } = new();
}

public class Incidence { public int Id { get; set; } public string Tipo { get; set; } }

public class Supplier
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public string Cif { get; set; }
    public string Tipo { get; set; }
    public string Sector { get; set; }
    public int IdPais { get; set; }
    public string Pais { get; set; }
    public string Iso { get; set; }
    public string Provincia { get; set; }
    public string Localidad { get; set; }
}

public class Settlement
{
    public string Codigo { get; set; }
    public int IdCliente { get; set; }
    public string Empleado { get; set; }
    public DateTime Fecha { get; set; }
    public decimal Dietas { get; set; }
    public string Comentarios { get; set; }
}

public class Line
{
    public int Id { get; set; }
    public string Codigo { get; set; }
    public string Concepto { get; set; }
    public decimal Importe { get; set; }
    public string Divisa { get; set; }
    public decimal ImporteCV { get; set; }
    public string DivisaCV { get; set; }
}

public class Ticket
{
    public int Id { get; set; }
    public int IdCliente { get; set; }
    public int IdProveedor { get; set; }
    public byte IdTipo { get; set; }
    public int IdLinea { get; set; }
    public string Empleado { get; set; }
    public string Gasto { get; set; }
    public string Categoria { get; set; }
    public DateTime Fecha { get; set; }
    public DateTime? FechaTransaccion { get; set; }
    public decimal Importe { get; set; }
    public string Divisa { get; set; }
    public decimal Liquidado { get; set; }
    public decimal BaseImponible { get; set; }
    public decimal Iva { get; set; }
    public decimal IvaRecuperable { get; set; }
    public decimal IvaRecuperado { get; set; }
    public DateTime? FechaRecuperado { get; set; }
    public int? IdFactura { get; set; }
    public bool Documentado { get; set; }
    public List<int> Incidencias { get; set; } = new();
    public int? IdMatch { get; set; }
    public string Explicacion { get; set; }
    public string Referencia { get; set; }
    public bool Revisado { get; set; }

    /// <summary>What the incidences put at stake: the amount settled for a ticket with any incidence.</summary>
    public decimal Impacto => Incidencias.Count > 0 ? Liquidado : 0;
}

public class Invoice
{
    public int Id { get; set; }
    public int IdProveedor { get; set; }
    public string Referencia { get; set; }
    public DateTime Fecha { get; set; }
    public int? IdRemesa { get; set; }
    public DateTime? FechaRemesa { get; set; }
}

public class WaterBill
{
    public int Id { get; set; }
    public int IdCliente { get; set; }
    public string Contrato { get; set; }
    public string Suministro { get; set; }
    public string Referencia { get; set; }
    public DateTime Fecha { get; set; }
    public string Cif { get; set; }
    public string Proveedor { get; set; }
    public decimal Base { get; set; }
    public decimal Iva { get; set; }
    public decimal Total { get; set; }
    public DateTime? FechaFra60 { get; set; }
    public string CodTienda { get; set; }
    public decimal MetrosCubicos { get; set; }
    public DateTime Inicio { get; set; }
    public DateTime Fin { get; set; }
}

public class Alert { public int Id { get; set; } public int IdUsuario { get; set; } public string Nombre { get; set; } public int IdModo { get; set; } public int IdTipo { get; set; } }
public class AlertDetail { public int Id { get; set; } public int IdAlerta { get; set; } public string Email { get; set; } public string Empleado { get; set; } }

public class Store
{
    public List<Group> Groups { get; set; } = new();
    public List<Company> Companies { get; set; } = new();
    public List<User> Users { get; set; } = new();
    public List<Incidence> Incidences { get; set; } = new();
    public List<Supplier> Suppliers { get; set; } = new();
    public List<Settlement> Settlements { get; set; } = new();
    public List<Line> Lines { get; set; } = new();
    public List<Ticket> Tickets { get; set; } = new();
    public List<Invoice> Invoices { get; set; } = new();
    public List<WaterBill> WaterBills { get; set; } = new();
    public List<Alert> Alerts { get; set; } = new();
    public List<AlertDetail> AlertDetails { get; set; } = new();


    public static Store Load(string path) =>
        JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

    public Supplier Supplier(int id) => Suppliers.First(s => s.Id == id);
    public Company Company(int id) => Companies.First(c => c.Id == id);
    public Line Line(int id) => Lines.First(l => l.Id == id);
    public Settlement SettlementOf(Ticket t) => Settlements.First(s => s.Codigo == Line(t.IdLinea).Codigo);
    public Invoice Invoice(int? id) => Invoices.FirstOrDefault(i => i.Id == id);

    public string IncidenceNames(Ticket t) => t.Incidencias.Count == 0
        ? null
        : string.Join(", ", t.Incidencias.Select(id => Incidences.First(i => i.Id == id).Tipo));
}
