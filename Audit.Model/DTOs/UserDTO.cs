/*
 * A user account with its role, group, admitted companies, currency and module permissions.
 * GetPermisosList turns the permissions into name and value pairs through reflection over
 * PERMISOS.
 */
namespace Audit.Model.DTOs;

public class UserDTO
{
    public int id { get; set; }
    public string nombre { get; set; }
    public string usuario { get; set; }
    public string email { get; set; }
    public string password { get; set; }
    public string rol { get; set; }
    public string grupo { get; set; }
    public int? idGrupo { get; set; }
    public DateTime fechaRegistro { get; set; }
    public string companiesAdmited { get; set; }
    public string divisa { get; set; }
    /// <summary>
    /// Initialised here, so GetPermisosList reads a real object even when nothing has set Permisos.
    /// </summary>
    public PERMISOS Permisos { get; set; } = new PERMISOS();

    /// <summary>Each permission's name with its value, in declaration order.</summary>
    public IEnumerable<(string, bool)> GetPermisosList() =>
        typeof(PERMISOS).GetProperties().Where(p => p.PropertyType == typeof(bool))
            .Select(p => (p.Name, (bool)p.GetValue(Permisos)));

    /// <summary>
    /// GetPermisosList lists only bool properties, so a permission of any other type would not
    /// appear.
    /// </summary>
    public class PERMISOS
    {
        public bool AUDIT { get; set; }
        public bool RECUPERACION_IVA { get; set; }
        public bool CCPP { get; set; }
        public bool AGUA { get; set; }
        public bool APP60DIAS { get; set; }
        public bool ARCHIVO_DIGITAL { get; set; }
        public bool COMUNICACION_SII { get; set; }
        public bool TRIBUTOS { get; set; }
    }
}
