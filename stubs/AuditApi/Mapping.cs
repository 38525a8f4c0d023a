// Stand-in back end: the data as the client's DTOs.
using Audit.Model.DTOs;

namespace AuditApi;

public static class Mapping
{
    public static UserDTO User(Store store, User u)
    {
        var permisos = new UserDTO.PERMISOS();
        foreach (var p in typeof(UserDTO.PERMISOS).GetProperties())
            p.SetValue(permisos, u.Permisos.GetValueOrDefault(p.Name));
        return new UserDTO
        {
            id = u.Id, nombre = u.Nombre, usuario = u.Usuario, email = u.Email, rol = u.Rol, idGrupo = u.IdGrupo,
            grupo = store.Groups.FirstOrDefault(g => g.Id == u.IdGrupo)?.Nombre,
            fechaRegistro = u.FechaRegistro, divisa = u.Divisa, Permisos = permisos,
            companiesAdmited = string.Join(",", store.Companies.Where(c => c.IdGrupo == u.IdGrupo).Select(c => c.Id))
        };
    }

    public static DocumentDTO Document(Store store, Ticket t)
    {
        var settlement = store.SettlementOf(t);
        var invoice = store.Invoice(t.IdFactura);
        return new DocumentDTO
        {
            id = t.Id, idGrupo = store.Company(t.IdCliente).IdGrupo, idCliente = t.IdCliente, idTipo = t.IdTipo,
            idProveedor = t.IdProveedor, idDetalleLiquidacion = t.IdLinea, idMatch = t.IdMatch,
            idIncidencias = t.Incidencias.Count == 0 ? null : t.Incidencias.Select(i => (byte?)i).ToList(),
            Liquidacion = settlement.Codigo, FechaLiquidacion = settlement.Fecha, Empleado = t.Empleado, Gasto = t.Gasto,
            Categoria = t.Categoria, Proveedor = store.Supplier(t.IdProveedor).Nombre, referencia = t.Referencia,
            Incidencias = store.IncidenceNames(t), FechaTicket = t.Fecha, FechaTransaccion = t.FechaTransaccion,
            Importe = t.Importe, Divisa = t.Divisa, Liquidado = t.Liquidado, divisaLiq = t.Divisa,
            Diferencia = t.Importe - t.Liquidado, Impacto = t.Impacto, fraId = invoice?.Referencia, fraFecha = invoice?.Fecha,
            explicacionAudit = t.Explicacion, Revisado = t.Revisado
        };
    }
}
