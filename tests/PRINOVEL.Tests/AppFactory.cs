/*
 * Runs the whole program for tests against three local PostgreSQL databases, one for each context,
 * dropped and rebuilt when the factory is built. It seeds two logins: one with a permission row
 * for every Modulos value and one with none. Through the "App" collection, xUnit builds a single
 * factory and shares it among the collection's test classes, so rows persist from test to test.
 * ClientAsync logs in over HTTP, and Service and Db resolve from new scopes.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Domain.Entities;
using Domain.Enums;
using Domain.Models;
using Domain.Shared;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using PRINOVEL.Context;

namespace PRINOVEL.Tests;

/// <summary>
/// The whole program on the local PostgreSQL, over databases of the tests' own that are made anew
/// for each run. Holds one user with every module, "teste", and one with none, "semacesso".
/// </summary>
public class AppFactory : WebApplicationFactory<Program>
{
    public const string Senha = "senha123";

    public AppFactory()
    {
        // Reading Services starts the host, which runs ConfigureWebHost first, so the contexts
        // below already point at the test databases.
        using var scope = Services.CreateScope();
        foreach (var db in new Microsoft.EntityFrameworkCore.DbContext[]
        {
            scope.ServiceProvider.GetRequiredService<AppDbContextOmega>(),
            scope.ServiceProvider.GetRequiredService<AppDbContextOmegaTeste>(),
            scope.ServiceProvider.GetRequiredService<AppDbContextRaldaren>(),
        })
        {
            // Deleting before creating leaves a schema made from the model with no rows from an
            // earlier run.
            db.Database.EnsureDeleted();
            db.Database.EnsureCreated();
        }

        var raldaren = scope.ServiceProvider.GetRequiredService<AppDbContextRaldaren>();
        raldaren.TB_USER.AddRange(
            new TB_USER { USERID = 1, REGISTRO = 500, USERLOGIN = "teste", USERPASS = HandleThePassword.Crypt(Senha), USERNOME = "Usuário Teste", USERNIVEL = 1 },
            new TB_USER { USERID = 2, REGISTRO = 600, USERLOGIN = "semacesso", USERPASS = HandleThePassword.Crypt(Senha), USERNOME = "Sem Acesso", USERNIVEL = 1 });
        // Only user 1 gets permission rows, one for each Modulos value, so the second login holds
        // no module code.
        raldaren.PermissaoUsuario.AddRange(Enum.GetValues<Modulos>().Select(m => new PermissaoUsuario { IdUsuario = 1, IdCod = (int)m, IdPermissao = 1, Nivel = 1 }));
        raldaren.SaveChanges();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        foreach (var (name, database) in new[] { ("Omega", "omega"), ("OmegaTeste", "omegateste"), ("Raldaren", "raldaren") })
        {
            // Each context's connection string name is overridden with a database whose name ends
            // in the given suffix.
            builder.UseSetting($"ConnectionStrings:{name}", $"Host=localhost;Port=5432;Database=prinovel_tests_{database};Username=postgres;Password=postgres");
        }
    }

    /// <summary>
    /// A client holding the token of a web login of the given user and environment.
    /// </summary>
    public async Task<HttpClient> ClientAsync(string user = "teste", EnvironmentEnum environment = EnvironmentEnum.Producao)
    {
        var client = CreateClient();
        var login = await client.PostAsJsonAsync("api/Login/PostWeb", new UserWeb { Username = user, Password = Senha, Environment = environment });
        // When the login fails, Data may be null, and the client then sends requests without a
        // usable token.
        var token = (await login.Content.ReadFromJsonAsync<ApiDataService<string>>())!.Data;
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    /// <summary>
    /// Each call opens a new scope that is never disposed; the service lives as long as that scope.
    /// </summary>
    public T Service<T>() where T : notnull => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// With a seed, the rows are saved through the same context that is returned. Without one, a
    /// fresh context reads the database without entities tracked from earlier calls.
    /// </summary>
    public T Db<T>(Action<T>? seed = null) where T : Microsoft.EntityFrameworkCore.DbContext
    {
        var db = Services.CreateScope().ServiceProvider.GetRequiredService<T>();
        if (seed != null)
        {
            seed(db);
            db.SaveChanges();
        }
        return db;
    }
}

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFactory> { }
