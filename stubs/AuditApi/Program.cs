// Stand-in for the Audit back end (ASP.NET Core minimal API). It keeps its data in memory, loaded at
// start from the data file that the "DataFile" setting names, and computes every answer from that data
// and the request. There is no mail server: password-reset links are written to the console.
using System.Text.Json;
using Audit.Model.DTOs;
using AuditApi;

var builder = WebApplication.CreateBuilder(args);
var dataFile = Path.Combine(builder.Environment.ContentRootPath, builder.Configuration["DataFile"] ?? "data.json");
var store = Store.Load(dataFile);
var tokens = new Tokens(builder.Configuration["TokenSecret"] ?? "stand-in");
var clientUrl = (builder.Configuration["ClientUrl"] ?? "http://localhost:5000").TrimEnd('/');
builder.Services.AddSingleton(store);
builder.Services.AddSingleton(tokens);
builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.WithOrigins(clientUrl).AllowAnyHeader().AllowAnyMethod()));
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);

var app = builder.Build();
var log = app.Logger;
var resetTokens = new Dictionary<string, (int UserId, DateTime Expires)>();
var jsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

app.UseCors();

// One request at a time works on the shared store. Every call but login, the reset-password pair and
// the signed document links needs a valid bearer token.
var gate = new SemaphoreSlim(1, 1);
string[] open = { "/login", "/user/validatetokenrestorepassword", "/user/resetpassword", "/pdf/file" };
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try
    {
        var path = context.Request.Path.Value?.ToLowerInvariant() ?? "";
        if (!HttpMethods.IsOptions(context.Request.Method) && !open.Any(p => path.StartsWith(p)))
        {
            var header = context.Request.Headers.Authorization.ToString();
            var id = header.StartsWith("Bearer ") ? tokens.Validate(header["Bearer ".Length..]) : null;
            var user = store.Users.FirstOrDefault(u => u.Id == id);
            if (user == null)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            context.Items["user"] = user;
        }
        await next();
    }
    finally
    {
        gate.Release();
    }
});

app.MapPost("/login", (LoginRequest body) =>
{
    var user = store.Users.FirstOrDefault(u => string.Equals(u.Usuario, body.usuario, StringComparison.OrdinalIgnoreCase) && u.Password == body.password);
    if (user == null) return Results.Unauthorized();
    var (token, expiration) = tokens.Issue(user);
    return Results.Ok(new LoginResultBody(token, expiration));
});

string SendResetLink(User user)
{
    var token = Guid.NewGuid().ToString("N");
    resetTokens[token] = (user.Id, DateTime.UtcNow.AddDays(1));
    var link = $"{clientUrl}/resetpassword/{token}";
    log.LogInformation("Password reset link for {User} <{Email}>: {Link}", user.Usuario, user.Email, link);
    return link;
}

app.MapGet("/user/ValidateTokenRestorePassword", (string token) =>
    Results.Ok(token != null && resetTokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow));

app.MapPost("/user/ResetPassword", (ResetRequest body) =>
{
    if (body.token == null || !resetTokens.TryGetValue(body.token, out var t) || t.Expires <= DateTime.UtcNow) return Results.BadRequest("Token no válido");
    if (string.IsNullOrEmpty(body.password) || body.password.Length < 6) return Results.BadRequest("La contraseña debe tener al menos 6 caracteres.");
    resetTokens.Remove(body.token);
    store.Users.First(u => u.Id == t.UserId).Password = body.password;
    return Results.Ok();
});

User Me(HttpContext context) => (User)context.Items["user"];

app.MapGet("/user", (HttpContext c) => Mapping.User(store, Me(c)));

app.MapGet("/user/GetAllUsers", () => store.Users.Select(u => Mapping.User(store, u)));

bool IsAdmin(HttpContext c) => Me(c).Rol == "ADMINISTRADOR";

app.MapPut("/user/UpdatePermisos", (HttpContext c, UserDTO body) =>
{
    if (!IsAdmin(c)) return Results.Forbid();
    var user = store.Users.FirstOrDefault(u => u.Id == body.id);
    if (user == null) return Results.NotFound();
    user.Permisos = typeof(UserDTO.PERMISOS).GetProperties().ToDictionary(p => p.Name, p => (bool)p.GetValue(body.Permisos));
    return Results.Ok();
});

string[] roles = { "ADMINISTRADOR", "EMPLEADO", "GROUPMANAGER" };

string ValidateUser(UserDTO body) =>
    new[] { body.nombre, body.usuario, body.email, body.rol }.Any(string.IsNullOrWhiteSpace) ? "Faltan campos obligatorios"
    : !roles.Contains(body.rol) ? "Rol no válido"
    : body.idGrupo != null && store.Groups.All(g => g.Id != body.idGrupo) ? "Grupo no válido"
    : null;

app.MapPut("/user/CreateUser", (HttpContext c, UserDTO body) =>
{
    if (!IsAdmin(c)) return Results.Forbid();
    var error = ValidateUser(body) ?? (store.Users.Any(u => string.Equals(u.Usuario, body.usuario, StringComparison.OrdinalIgnoreCase)) ? "El usuario ya existe" : null);
    if (error != null) return Results.BadRequest(error);
    var user = new User
    {
        Id = store.Users.Max(u => u.Id) + 1, Nombre = body.nombre, Usuario = body.usuario, Email = body.email,
        Password = body.password ?? "", Rol = body.rol, IdGrupo = body.idGrupo ?? Me(c).IdGrupo, Divisa = "EUR",
        FechaRegistro = body.fechaRegistro == default ? DateTime.Today : body.fechaRegistro,
        Permisos = typeof(UserDTO.PERMISOS).GetProperties().ToDictionary(p => p.Name, _ => false)
    };
    store.Users.Add(user);
    SendResetLink(user);
    return Results.Ok();
});

app.MapPut("/user/UpdateUser", (HttpContext c, UserDTO body) =>
{
    if (!IsAdmin(c)) return Results.Forbid();
    var user = store.Users.FirstOrDefault(u => u.Id == body.id);
    if (user == null) return Results.NotFound();
    var error = ValidateUser(body);
    if (error != null) return Results.BadRequest(error);
    (user.Nombre, user.Usuario, user.Email, user.Rol) = (body.nombre, body.usuario, body.email, body.rol);
    if (body.idGrupo != null) user.IdGrupo = body.idGrupo.Value;
    return Results.Ok();
});

app.MapDelete("/user/DeleteUser", async (HttpContext c) =>
{
    if (!IsAdmin(c)) return Results.Forbid();
    var id = await JsonSerializer.DeserializeAsync<int>(c.Request.Body);
    if (id == Me(c).Id) return Results.BadRequest("No puede eliminarse a sí mismo");
    return store.Users.RemoveAll(u => u.Id == id) > 0 ? Results.Ok() : Results.NotFound();
});

app.MapPost("/user/SendResetPasswordEmail", (EmailRequest body) =>
{
    var user = store.Users.FirstOrDefault(u => string.Equals(u.Email, body.email, StringComparison.OrdinalIgnoreCase)
                                               || string.Equals(u.Usuario, body.email, StringComparison.OrdinalIgnoreCase));
    if (user == null) return Results.NotFound("Usuario no encontrado");
    SendResetLink(user);
    return Results.Ok();
});

app.MapGet("/user/GetAllGroups", () => store.Groups.Select(g => new SociedadDTO { Id = g.Id, Nombre = g.Nombre }));

app.MapPut("/user/SwitchGroup", async (HttpContext c) =>
{
    if (!IsAdmin(c)) return Results.Forbid();
    var id = await JsonSerializer.DeserializeAsync<int>(c.Request.Body);
    if (store.Groups.All(g => g.Id != id)) return Results.NotFound();
    Me(c).IdGrupo = id;
    return Results.Ok();
});

app.MapGet("/companies", (HttpContext c) =>
    store.Companies.Where(x => x.IdGrupo == Me(c).IdGrupo).Select(x => new SociedadDTO { Id = x.Id, Nombre = x.Nombre }));

app.MapPost("/Companies/esDaldanexInter", (HttpContext c) => store.Groups.First(g => g.Id == Me(c).IdGrupo).Inter);

// Alerts: each belongs to the signed-in user; its level (modo) and frequency (tipo) go out as text keys.
string[] modos = { null, "Supervisor", "Empleado" };
string[] tipos = { null, "Por cada incidencia", "Resumen diario", "Resumen semanal", "Resumen mensual" };

app.MapGet("/alerts", (HttpContext c) => store.Alerts.Where(a => a.IdUsuario == Me(c).Id).Select(a => new AlertaDTO
{
    id = a.Id, nombre = a.Nombre, idModo = a.IdModo, idTipo = a.IdTipo,
    modo = a.IdModo is > 0 and < 3 ? modos[a.IdModo] : null, tipo = a.IdTipo is > 0 and < 5 ? tipos[a.IdTipo] : null
}));

Alert OwnAlert(HttpContext c, int id) => store.Alerts.FirstOrDefault(a => a.Id == id && a.IdUsuario == Me(c).Id);

app.MapPost("/alerts", (HttpContext c, app_liquidaciones_alerta body) =>
{
    if (string.IsNullOrWhiteSpace(body.nombre) || body.idModo == null || body.idTipo == null) return Results.BadRequest("Faltan campos obligatorios");
    store.Alerts.Add(new Alert { Id = store.Alerts.Select(a => a.Id).DefaultIfEmpty().Max() + 1, IdUsuario = Me(c).Id, Nombre = body.nombre, IdModo = body.idModo.Value, IdTipo = body.idTipo.Value });
    return Results.Ok();
});

app.MapPut("/alerts", (HttpContext c, app_liquidaciones_alerta body) =>
{
    var alert = OwnAlert(c, body.id);
    if (alert == null) return Results.NotFound();
    if (string.IsNullOrWhiteSpace(body.nombre)) return Results.BadRequest("Falta el nombre");
    alert.Nombre = body.nombre;
    alert.IdModo = body.idModo ?? alert.IdModo;
    alert.IdTipo = body.idTipo ?? alert.IdTipo;
    return Results.Ok();
});

app.MapDelete("/alerts", (HttpContext c, int alertID) =>
{
    var alert = OwnAlert(c, alertID);
    if (alert == null) return Results.NotFound();
    store.Alerts.Remove(alert);
    store.AlertDetails.RemoveAll(d => d.IdAlerta == alertID);
    return Results.Ok();
});

app.MapGet("/alerts/GetDetail", (HttpContext c, int alertID) => OwnAlert(c, alertID) == null
    ? Results.NotFound()
    : Results.Ok(store.AlertDetails.Where(d => d.IdAlerta == alertID)
        .Select(d => new app_liquidaciones_alertas_detalle { id = d.Id, idAlerta = d.IdAlerta, email = d.Email, empleado = d.Empleado })));

app.MapPost("/alerts/InsertDetail", (HttpContext c, app_liquidaciones_alertas_detalle body) =>
{
    if (OwnAlert(c, body.idAlerta) == null) return Results.NotFound();
    if (string.IsNullOrWhiteSpace(body.email)) return Results.BadRequest("Falta el email");
    store.AlertDetails.Add(new AlertDetail { Id = store.AlertDetails.Select(d => d.Id).DefaultIfEmpty().Max() + 1, IdAlerta = body.idAlerta, Email = body.email, Empleado = body.empleado });
    return Results.Ok();
});

AlertDetail OwnDetail(HttpContext c, int id) =>
    store.AlertDetails.FirstOrDefault(d => d.Id == id && OwnAlert(c, d.IdAlerta) != null);

app.MapPut("/alerts/UpdateDetail", (HttpContext c, app_liquidaciones_alertas_detalle body) =>
{
    var detail = OwnDetail(c, body.id);
    if (detail == null) return Results.NotFound();
    if (string.IsNullOrWhiteSpace(body.email)) return Results.BadRequest("Falta el email");
    (detail.Email, detail.Empleado) = (body.email, body.empleado);
    return Results.Ok();
});

app.MapDelete("/alerts/DeleteDetail", (HttpContext c, int detailID) =>
{
    var detail = OwnDetail(c, detailID);
    if (detail == null) return Results.NotFound();
    store.AlertDetails.Remove(detail);
    return Results.Ok();
});

DocumentsApi.Map(app, store, tokens, builder.Configuration["ApiUrl"] ?? "http://localhost:5080/");
DashboardApi.Map(app, store);

app.Run();

record LoginRequest(string usuario, string password);
record LoginResultBody(string Token, DateTime Expiration);
record ResetRequest(string token, string password);
record EmailRequest(string email);

public partial class Program { }
