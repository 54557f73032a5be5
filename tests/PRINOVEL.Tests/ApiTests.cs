/*
 * Checks two HTTP paths through the whole program. Version and Home answer without a token. A
 * service whose calls throw is turned into a 500 carrying the standard envelope, checked through
 * routes served by the label and gate-record services.
 */
using System.Net;
using System.Net.Http.Json;
using System.Reflection;
using Domain.Shared;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using PRINOVEL.Interfaces;

namespace PRINOVEL.Tests;

[Collection("App")]
public class ApiTests(AppFactory app)
{
    [Fact]
    public async Task Version_and_home_answer_without_a_token()
    {
        var client = app.CreateClient();
        Assert.Equal("0.0.0", await client.GetStringAsync("api/Version"));
        Assert.Equal("Bem-vindo à Home Controller!", await client.GetStringAsync("api/Home"));
    }

    /// <summary>
    /// A service whose every call throws, as one does when its database fails mid-request.
    /// </summary>
    public class Falha : DispatchProxy
    {
        /// <summary>
        /// Every call on the proxy throws at once, so a Task-returning method fails before it can
        /// hand back a task.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => throw new InvalidOperationException("banco fora do ar");
    }

    [Fact]
    public async Task A_service_that_throws_is_answered_500_with_the_envelope()
    {
        // WithWebHostBuilder makes a separate host, disposed at the end. These registrations come
        // after the program's own, so resolving either interface yields the throwing proxy.
        using var falha = app.WithWebHostBuilder(b => b.ConfigureTestServices(s =>
        {
            s.AddScoped(_ => DispatchProxy.Create<IEtiquetaService, Falha>());
            s.AddScoped(_ => DispatchProxy.Create<IPortariaRegistroService, Falha>());
        }));
        var client = falha.CreateClient();
        // The token comes from a login on the main factory. The derived host must accept it, or
        // the requests would stop before reaching the replaced services.
        client.DefaultRequestHeaders.Authorization = (await app.ClientAsync()).DefaultRequestHeaders.Authorization;

        foreach (var url in new[] { "api/Etiqueta/GetAll", "api/EnderecamentoEtiqueta/GetEtiqueta/1", "api/PortariaRegistro/GetAll" })
        {
            var response = await client.GetAsync(url);
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            var body = (await response.Content.ReadFromJsonAsync<ApiDataService<object>>())!;
            // The body holds IsError true and the exception's message after the fixed prefix "Erro
            // interno do servidor: ".
            Assert.Equal((true, "Erro interno do servidor: banco fora do ar"), (body.IsError, body.MessageError));
        }
    }
}
