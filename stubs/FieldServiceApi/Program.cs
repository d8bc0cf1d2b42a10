// Replacement of the two servers the app calls, which can't be had here: the sign-in server (SSO,
// Constants.UrlSSO = <base>/api/AccountApi; a plain stand-in over the users of seed.json) and the
// field-service API (Constants.UrlFieldService = <base>). State is kept in memory, seeded from
// seed.json; every answer comes from that state.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FieldServiceApi
{
    public class Seed
    {
        public List<string> Applications { get; set; } = new List<string>();
        public List<Company> Companies { get; set; } = new List<Company>();
        public List<User> Users { get; set; } = new List<User>();
        public List<Prioridad> Prioridades { get; set; } = new List<Prioridad>();
        /// <summary>The app store: the version it offers of each package.</summary>
        public Dictionary<string, string> Store { get; set; } = new Dictionary<string, string>();
        /// <summary>Tickets as the API answers them (Sede, ActivoLicencia, UsuarioCreador, Tecnico nested).</summary>
        public List<JsonObject> Tickets { get; set; } = new List<JsonObject>();
        /// <summary>Asset categories with their causes (CatalogoFallas) and symptoms.</summary>
        public List<JsonObject> Categorias { get; set; } = new List<JsonObject>();
        /// <summary>The hoses of each site (IdSede).</summary>
        public List<JsonObject> Mangueras { get; set; } = new List<JsonObject>();
        public List<JsonObject> Repuestos { get; set; } = new List<JsonObject>();
        /// <summary>Sites with their zone (IdEmpresa), assets (IdSede, IdCategoria), routers by classification and zone.</summary>
        public List<JsonObject> Sedes { get; set; } = new List<JsonObject>();
        public List<JsonObject> Activos { get; set; } = new List<JsonObject>();
        public List<JsonObject> EnrrutadoresZona { get; set; } = new List<JsonObject>();
        /// <summary>The satisfaction survey of a ticket (IdTicket), with its questions; Estado true once answered.</summary>
        public List<JsonObject> Encuestas { get; set; } = new List<JsonObject>();
    }

    public class Company
    {
        public string CompanyID { get; set; }
        public string Name { get; set; }
        public Dictionary<string, object> Empresa { get; set; }
    }

    public class User
    {
        public string UserID { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
        public List<string> Companies { get; set; } = new List<string>();
        public List<string> Roles { get; set; } = new List<string>();
    }

    public class Prioridad
    {
        public string Id { get; set; }
        public string Descripcion { get; set; }
    }

    public class CompanyQuery
    {
        public string ApplicationName { get; set; }
        public string UserName { get; set; }
    }

    public class ClasificacionZona
    {
        public string Clasificacion { get; set; }
        public string Zona { get; set; }
    }

    public class LoginRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public long CompanyID { get; set; }
    }

    public static class Server
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            var url = Environment.GetEnvironmentVariable("FIELDSERVICE_API_URL") ?? DefaultUrl;
            var app = Create(url, Path.Combine(AppContext.BaseDirectory, "seed.json"),
                Environment.GetEnvironmentVariable("FIELDSERVICE_API_TOKENS") ?? Path.Combine(Path.GetTempPath(), "fieldservice-api-tokens.json"));
            Console.WriteLine("FieldServiceApi listening on " + url);
            app.Run();
        }

        /// <summary>The tokens it issues are kept in tokensFile, so they outlive a restart, as a real sign-in server's do.</summary>
        public static WebApplication Create(string url, string seedFile, string tokensFile)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var state = new State(JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile)), tokensFile);
            builder.Services.AddSingleton(state);
            var app = builder.Build();

            // The app store's page of a package (a plain stand-in): its current version.
            app.MapGet("/store/apps/details", (string id) => state.Seed.Store.TryGetValue(id ?? "", out var version)
                ? Results.Content("<html><body><div itemprop=\"softwareVersion\">" + version + "</div></body></html>", "text/html")
                : Results.NotFound());

            // SSO
            app.MapPost("/api/AccountApi/GetCompanyByUser", (CompanyQuery query) =>
                Results.Json(state.CompaniesOf(query.ApplicationName, query.UserName)
                    .Select(c => new { c.CompanyID, c.Name }), (JsonSerializerOptions)null));

            app.MapPost("/api/AccountApi/LoginApi", (HttpRequest request, LoginRequest login) =>
            {
                var user = state.Users.FirstOrDefault(u => string.Equals(u.Email, login.Email, StringComparison.OrdinalIgnoreCase));
                if (!state.Seed.Applications.Contains((string)request.Query["ApplicationName"]))
                    return Refuse("Aplicación no registrada");
                if (user == null || user.Password != login.Password)
                    return Refuse("Usuario o contraseña incorrectos");
                if (!user.Companies.Contains(login.CompanyID.ToString()))
                    return Refuse("El usuario no pertenece a la empresa seleccionada");
                return Results.Json(new
                {
                    user.UserID,
                    user.Email,
                    user.FullName,
                    login.CompanyID,
                    AccessToken = state.Issue(user),
                    AccessTokenSSOApi = state.Issue(user),
                    Roles = user.Roles.Select(r => new { RoleName = r, user.UserID })
                }, (JsonSerializerOptions)null);
            });

            // Field-service API: a Bearer token the SSO issued is required.
            var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
                state.Authorized(context.HttpContext.Request.Headers.Authorization) ? await next(context) : Results.Unauthorized());

            api.MapGet("/Empresa/GetByIdSSO/{companyId}", (string companyId) =>
            {
                var company = state.Seed.Companies.FirstOrDefault(c => c.CompanyID == companyId);
                return company == null ? Results.NotFound() : Results.Json(company.Empresa, (JsonSerializerOptions)null);
            });

            api.MapGet("/Prioridad", () => Results.Json(state.Seed.Prioridades, (JsonSerializerOptions)null));

            // A technician's tickets: open ones that start by today, and the upcoming ones.
            api.MapGet("/Ticket/GetByTecnico/{userId}", (string userId) =>
                Results.Json(state.OfTecnico(userId, upcoming: false).Select(State.AsTareaPendiente), (JsonSerializerOptions)null));
            api.MapGet("/Ticket/GetSiguientesByTecnico/{userId}", (string userId) =>
                Results.Json(state.OfTecnico(userId, upcoming: true).Select(State.AsTareaPendiente), (JsonSerializerOptions)null));

            // The technicians' positions: kept in the order they arrive.
            api.MapPost("/UsuarioUbicacion/SincronizarUbicacion/", (List<JsonObject> ubicaciones) =>
            {
                lock (state.Ubicaciones) state.Ubicaciones.AddRange(ubicaciones);
                return Results.Json("Sincronización Completa.!!");
            });

            // A new request: the company's sites, a site's assets with their category's causes, the zone's router.
            api.MapGet("/Sede/GetByEmpresa/{empresaId}", (string empresaId) =>
                Results.Json(state.Seed.Sedes.Where(x => State.Text(x, "IdEmpresa") == empresaId), (JsonSerializerOptions)null));
            api.MapGet("/Activos/GetBySede/{sedeId}", (string sedeId) =>
                Results.Json(state.Seed.Activos.Where(a => State.Text(a, "IdSede") == sedeId).Select(a => new JsonObject
                {
                    ["Id"] = State.Text(a, "Id"),
                    ["Descripcion"] = State.Text(a, "Descripcion"),
                    ["Categoria"] = state.Seed.Categorias.FirstOrDefault(c => State.Text(c, "Id") == State.Text(a, "IdCategoria"))?.DeepClone()
                }), (JsonSerializerOptions)null));
            api.MapPost("/EnrrutadorZona/GetByZona/", (ClasificacionZona query) =>
            {
                var enrrutador = state.Seed.EnrrutadoresZona.FirstOrDefault(e =>
                    e["TicketClasificacion"].AsArray().Any(c => State.Text(c, "Descripcion") == query.Clasificacion)
                    && e["Zonas"].AsArray().Any(z => State.Text(z, "Descripcion") == query.Zona));
                return enrrutador == null ? Results.NotFound() : Results.Json(enrrutador, (JsonSerializerOptions)null);
            });
            api.MapPost("/Ticket/", (JsonObject ticket) => Results.Json(state.Add(ticket)));

            // A client's requests and the satisfaction survey of the solved ones.
            api.MapGet("/Ticket/GetByUsuarioCreador/{userId}", (string userId) =>
                Results.Json(state.Where(t => State.Text(t["UsuarioCreador"], "Id") == userId).Select(t =>
                {
                    t["IsVisibleEncuesta"] = State.Text(t, "Estado") == "Cerrado" && state.Encuesta(State.Text(t, "Id"))?["Estado"]?.GetValue<bool>() == false;
                    return t;
                }), (JsonSerializerOptions)null));
            api.MapGet("/Tareas/GetEncuestaByTicketId/{id}", (string id) =>
            {
                var encuesta = state.Encuesta(id);
                if (encuesta == null) return Results.NotFound();
                encuesta["Ticket"] = state.Ticket(id);
                return Results.Json(encuesta, (JsonSerializerOptions)null);
            });
            api.MapPut("/Tareas/{id}", (string id, JsonObject respuesta) =>
            {
                lock (state.Seed.Encuestas)
                {
                    var encuesta = state.Seed.Encuestas.FirstOrDefault(e => State.Text(e, "Id") == id);
                    if (encuesta == null) return Results.NotFound();
                    foreach (var campo in new[] { "Usuario", "Satisfecho", "Estado", "Preguntas", "Observaciones" })
                        encuesta[campo] = respuesta[campo]?.DeepClone();
                    return Results.Json(true);
                }
            });
            api.MapPut("/Ticket/CambiarEstado/{id}", (string id, JsonObject estado) => state.Change(id, t => t["Estado"] = State.Text(estado, "Estado")));

            // The tickets routed to a router.
            api.MapGet("/Ticket/GetByEnrrutador/{userId}", (string userId) =>
                Results.Json(state.Where(t => State.Text(t, "IdEnrrutador") == userId), (JsonSerializerOptions)null));

            // What resolving a ticket offers: its asset category's symptoms and causes, its site's hoses, the spare parts.
            api.MapGet("/Ticket/GetSintomas/{id}", (string id) => Results.Json(state.Categoria(id)?["Sintomas"] ?? new JsonArray(), (JsonSerializerOptions)null));
            api.MapGet("/Ticket/GetCausas/{id}", (string id) => Results.Json(state.Categoria(id)?["CatalogoFallas"] ?? new JsonArray(), (JsonSerializerOptions)null));
            api.MapGet("/Ticket/GetMangueras/{id}", (string id) =>
                Results.Json(state.Seed.Mangueras.Where(m => State.Text(m, "IdSede") == State.Text(state.Ticket(id)?["Sede"], "Id")), (JsonSerializerOptions)null));
            api.MapGet("/Ticket/GetRepuestos/{id}", (string id) => Results.Json(state.Seed.Repuestos, (JsonSerializerOptions)null));

            api.MapPut("/Ticket/Iniciar/{id}", (string id) => state.Change(id, t =>
            {
                t["Estado"] = "En Proceso";
                t["FechaInicio"] = DateTime.UtcNow;
            }));

            // A solution closes the ticket; its photos, causes, symptoms and spare parts stay with it.
            // A solution without a description is only the app's mark of work waiting to sync: accepted, nothing closes.
            api.MapPut("/Ticket/ResolverTicketMobile/{id}", (string id, JsonObject solucion) => state.Change(id, t =>
            {
                if (string.IsNullOrEmpty(State.Text(solucion, "DescripcionSolucion"))) return;
                t["Estado"] = "Cerrado";
                t["FechaFinal"] = DateTime.UtcNow;
                t["Solucion"] = solucion.DeepClone();
                t["DescripcionSolucion"] = State.Text(solucion, "DescripcionSolucion");
            }));

            // Impediments recorded offline, each with its ticket's id.
            api.MapPost("/Ticket/SincronizarImpedimentos/", (List<JsonObject> impedimentos) =>
            {
                if (impedimentos.Any(i => state.Ticket(State.Text(i, "Id")) == null)) return Results.Json(false);
                foreach (var impedimento in impedimentos)
                {
                    state.Change(State.Text(impedimento, "Id"), t =>
                    {
                        t["Estado"] = "Pendiente";
                        t["EsImpedimento"] = true;
                        // The Id names the ticket; the impediment is kept as CrearImpedimento keeps it.
                        var item = (JsonObject)impedimento.DeepClone();
                        item.Remove("Id");
                        State.Append(t, "Impedimento", item);
                    });
                }
                return Results.Json(true);
            });

            api.MapPut("/Ticket/CrearImpedimento/{id}", (string id, JsonObject impedimento) => state.Change(id, t =>
            {
                t["Estado"] = "Pendiente";
                t["EsImpedimento"] = true;
                State.Append(t, "Impedimento", impedimento);
            }));

            return app;
        }

        static IResult Refuse(string message) => Results.Json(new { message }, (JsonSerializerOptions)null, statusCode: StatusCodes.Status401Unauthorized);
    }

    public class State
    {
        readonly ConcurrentDictionary<string, User> tokens = new ConcurrentDictionary<string, User>();

        readonly string tokensFile;

        public State(Seed seed, string tokensFile)
        {
            Seed = seed;
            this.tokensFile = tokensFile;
            if (!File.Exists(tokensFile)) return;
            foreach (var issued in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(tokensFile)))
            {
                var user = Users.FirstOrDefault(u => u.UserID == issued.Value);
                if (user != null) tokens[issued.Key] = user;
            }
        }

        public Seed Seed { get; }
        public List<JsonObject> Ubicaciones { get; } = new List<JsonObject>();

        public static readonly string[] Abiertos = { "Programado", "En Proceso", "Retrasado" };

        public static string Text(JsonNode node, string name) => node?[name]?.GetValue<string>();

        public List<JsonObject> Where(Func<JsonObject, bool> filter)
        {
            lock (Seed.Tickets) return Seed.Tickets.Where(filter).Select(t => (JsonObject)t.DeepClone()).ToList();
        }

        /// <summary>The technician's open tickets: those starting by the end of today, or after it.</summary>
        public IEnumerable<JsonObject> OfTecnico(string userId, bool upcoming)
        {
            var tomorrow = DateTime.UtcNow.Date.AddDays(1);
            return Where(t => Text(t["Tecnico"], "Id") == userId && Abiertos.Contains(Text(t, "Estado"))
                && (t["start"].GetValue<DateTime>() >= tomorrow) == upcoming);
        }

        /// <summary>A ticket in the shape of the app's TareaPendiente.</summary>
        public static JsonObject AsTareaPendiente(JsonObject ticket)
        {
            ticket["UsuarioCierreId"] = Text(ticket["Tecnico"], "Id");
            ticket["TicketUsuarioCreador"] = Text(ticket["UsuarioCreador"], "Nombre");
            ticket["TicketCorreoUsuarioCreador"] = Text(ticket["UsuarioCreador"], "Email");
            ticket.Remove("Impedimento");
            return ticket;
        }

        public static void Append(JsonObject ticket, string list, JsonNode item)
        {
            if (!(ticket[list] is JsonArray array)) ticket[list] = array = new JsonArray();
            array.Add(item?.DeepClone());
        }

        /// <summary>Changes the ticket and answers true; 404 when there is none.</summary>
        public IResult Change(string id, Action<JsonObject> change)
        {
            lock (Seed.Tickets)
            {
                var ticket = Seed.Tickets.FirstOrDefault(t => Text(t, "Id") == id);
                if (ticket == null) return Results.NotFound();
                change(ticket);
                return Results.Json(true);
            }
        }

        /// <summary>The category of the ticket's asset.</summary>
        public JsonObject Categoria(string ticketId)
        {
            var categoria = Text(Ticket(ticketId)?["ActivoLicencia"], "Categoria");
            return Seed.Categorias.FirstOrDefault(c => Text(c, "Descripcion") == categoria);
        }

        public JsonObject Encuesta(string ticketId)
        {
            lock (Seed.Encuestas) return (JsonObject)Seed.Encuestas.FirstOrDefault(e => Text(e, "IdTicket") == ticketId)?.DeepClone();
        }

        /// <summary>Stores a new ticket with the next id and code; answers its code.</summary>
        public long Add(JsonObject ticket)
        {
            lock (Seed.Tickets)
            {
                var codigo = Seed.Tickets.Max(t => t["CodigoTicket"].GetValue<long>()) + 1;
                ticket["Id"] = "tk-" + (codigo - 4000);
                ticket["CodigoTicket"] = codigo;
                Seed.Tickets.Add(ticket);
                return codigo;
            }
        }

        public JsonObject Ticket(string id)
        {
            lock (Seed.Tickets) return (JsonObject)Seed.Tickets.FirstOrDefault(t => Text(t, "Id") == id)?.DeepClone();
        }
        public IEnumerable<User> Users => Seed.Users;

        public IEnumerable<Company> CompaniesOf(string application, string email)
        {
            var user = Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
            if (user == null || !Seed.Applications.Contains(application)) return Enumerable.Empty<Company>();
            return Seed.Companies.Where(c => user.Companies.Contains(c.CompanyID));
        }

        /// <summary>A new token each time.</summary>
        public string Issue(User user)
        {
            var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            tokens[token] = user;
            lock (tokens) File.WriteAllText(tokensFile, JsonSerializer.Serialize(tokens.ToDictionary(t => t.Key, t => t.Value.UserID)));
            return token;
        }

        public bool Authorized(string header)
        {
            if (string.IsNullOrEmpty(header) || !header.StartsWith("Bearer ", StringComparison.Ordinal)) return false;
            return tokens.ContainsKey(header.Substring("Bearer ".Length));
        }
    }
}
