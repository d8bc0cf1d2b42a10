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
            var app = Create(url, Path.Combine(AppContext.BaseDirectory, "seed.json"));
            Console.WriteLine("FieldServiceApi listening on " + url);
            app.Run();
        }

        public static WebApplication Create(string url, string seedFile)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();
            var state = new State(JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile)));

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

            return app;
        }

        static IResult Refuse(string message) => Results.Json(new { message }, (JsonSerializerOptions)null, statusCode: StatusCodes.Status401Unauthorized);
    }

    public class State
    {
        readonly ConcurrentDictionary<string, User> tokens = new ConcurrentDictionary<string, User>();

        public State(Seed seed) { Seed = seed; }

        public Seed Seed { get; }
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
            return token;
        }

        public bool Authorized(string header)
        {
            if (string.IsNullOrEmpty(header) || !header.StartsWith("Bearer ", StringComparison.Ordinal)) return false;
            return tokens.ContainsKey(header.Substring("Bearer ".Length));
        }
    }
}
