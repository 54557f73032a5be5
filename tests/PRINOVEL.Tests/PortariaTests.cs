/*
 * Integration tests for the portaria record endpoints, driven over HTTP through a client from the
 * shared AppFactory. Each test uses its own matricula, so the active-matricula duplicate checks in
 * one test never meet records made by another test. Registro builds a request body, Read unwraps
 * the ApiDataService envelope, and AtivosAsync turns the active list into ids. The events test
 * instead seeds the database directly and calls the service resolved from DI.
 */
using System.Net;
using System.Net.Http.Json;
using Domain.Entities;
using Domain.Shared;
using Microsoft.Extensions.DependencyInjection;
using PRINOVEL.Context;
using PRINOVEL.Interfaces;

namespace PRINOVEL.Tests;

/// <summary>
/// xUnit gives every test in the "App" collection the same AppFactory instance and does not run
/// them in parallel with each other.
/// </summary>
[Collection("App")]
public class PortariaTests(AppFactory app)
{
    /// <summary>
    /// REGISTROID and ATIVO are left at their defaults, so the server decides them; for example
    /// "P-100" yields document "DOC-P-100" and name "Colaborador P-100".
    /// </summary>
    private static PortariaRegistro Registro(string matricula) => new()
    {
        MATRICULA = matricula,
        DOCUMENTO = "DOC-" + matricula,
        COLABORADOR_CONDUTOR = "Colaborador " + matricula,
        DEPARTAMENTO_EMPRESA = "Expedição",
        TIPO = TipoRegistroPortaria.Colaborador
    };

    /// <summary>
    /// The null-forgiving operator means a body that deserializes to null only fails later, when
    /// the caller reads a member.
    /// </summary>
    private static async Task<ApiDataService<T>> Read<T>(HttpResponseMessage response) =>
        (await response.Content.ReadFromJsonAsync<ApiDataService<T>>())!;

    /// <summary>
    /// A null Data becomes an empty list, so Contains and DoesNotContain still give a clear
    /// assertion result.
    /// </summary>
    private static async Task<List<int>> AtivosAsync(HttpClient client) =>
        (await Read<List<PortariaRegistro>>(await client.GetAsync("api/PortariaRegistro/GetAtivos"))).Data?.Select(r => r.REGISTROID).ToList() ?? new();

    [Fact]
    public async Task Create_lists_the_collaborator_among_the_active_and_by_matricula()
    {
        var client = await app.ClientAsync();
        var criado = await Read<PortariaRegistro>(await client.PostAsJsonAsync("api/PortariaRegistro/PostCreate", Registro("P-100")));
        Assert.False(criado.IsError);
        Assert.True(criado.Data!.ATIVO);
        Assert.Contains(criado.Data.REGISTROID, await AtivosAsync(client));

        var porMatricula = await client.GetFromJsonAsync<ApiDataService<List<PortariaRegistro>>>("api/PortariaRegistro/GetByMatricula/P-100");
        // Assert.Single fails unless the matricula matches exactly one record, and it returns that
        // record for the id comparison.
        Assert.Equal(criado.Data.REGISTROID, Assert.Single(porMatricula!.Data!).REGISTROID);
    }

    [Fact]
    public async Task A_second_active_record_with_the_same_matricula_is_refused()
    {
        var client = await app.ClientAsync();
        // The first response is not checked; only the second POST with the same active matricula
        // must be refused with 400.
        await client.PostAsJsonAsync("api/PortariaRegistro/PostCreate", Registro("P-200"));
        var response = await client.PostAsJsonAsync("api/PortariaRegistro/PostCreate", Registro("P-200"));
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Já existe um Colaborador ativo com o número P-200.", (await Read<PortariaRegistro>(response)).MessageError);
    }

    [Fact]
    public async Task Update_keeps_the_registration_date_and_the_record_active()
    {
        var client = await app.ClientAsync();
        var criado = (await Read<PortariaRegistro>(await client.PostAsJsonAsync("api/PortariaRegistro/PostCreate", Registro("P-300")))).Data!;
        // A fresh object carries no DATACADASTRO, so the check below shows the server keeps the
        // stored creation date rather than taking the incoming one.
        var alterado = Registro("P-300");
        alterado.REGISTROID = criado.REGISTROID;
        alterado.COLABORADOR_CONDUTOR = "Nome Novo";
        alterado.ATIVO = true;

        var response = await client.PutAsJsonAsync("api/PortariaRegistro/PutUpdate", alterado);
        Assert.Equal("Usuário Nome Novo alterado com sucesso.", (await Read<PortariaRegistro>(response)).MessageError);

        var lido = (await client.GetFromJsonAsync<ApiDataService<PortariaRegistro>>($"api/PortariaRegistro/GetById/{criado.REGISTROID}"))!.Data!;
        Assert.Equal("Nome Novo", lido.COLABORADOR_CONDUTOR);
        // The 1 ms tolerance absorbs precision lost when the date goes through storage and JSON.
        Assert.Equal(criado.DATACADASTRO, lido.DATACADASTRO, TimeSpan.FromMilliseconds(1));
        Assert.Contains(criado.REGISTROID, await AtivosAsync(client));

        // P-301 is created active, so moving the P-300 record to that matricula must conflict, and
        // the final read confirms the refused update left it unchanged.
        await client.PostAsJsonAsync("api/PortariaRegistro/PostCreate", Registro("P-301"));
        alterado.MATRICULA = "P-301";
        response = await client.PutAsJsonAsync("api/PortariaRegistro/PutUpdate", alterado);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Já existe um registro ativo com essa matrícula.", (await Read<PortariaRegistro>(response)).MessageError);
        Assert.Equal("P-300", (await client.GetFromJsonAsync<ApiDataService<PortariaRegistro>>($"api/PortariaRegistro/GetById/{criado.REGISTROID}"))!.Data!.MATRICULA);
    }

    [Fact]
    public async Task ToggleAtivo_takes_the_record_out_of_the_active_list_and_back()
    {
        var client = await app.ClientAsync();
        var id = (await Read<PortariaRegistro>(await client.PostAsJsonAsync("api/PortariaRegistro/PostCreate", Registro("P-400")))).Data!.REGISTROID;

        // The PATCH has no body, and its envelope data is read as a bool; calling it again below
        // reactivates the record.
        var desativado = await Read<bool>(await client.PatchAsync($"api/PortariaRegistro/ToggleAtivo/{id}", null));
        Assert.Equal("Funcionário Colaborador P-400 excluído com sucesso", desativado.MessageError);
        Assert.DoesNotContain(id, await AtivosAsync(client));

        await client.PatchAsync($"api/PortariaRegistro/ToggleAtivo/{id}", null);
        Assert.Contains(id, await AtivosAsync(client));
    }

    [Fact]
    public async Task Delete_removes_the_record_and_unknown_ids_are_errors()
    {
        var client = await app.ClientAsync();
        var id = (await Read<PortariaRegistro>(await client.PostAsJsonAsync("api/PortariaRegistro/PostCreate", Registro("P-500")))).Data!.REGISTROID;

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"api/PortariaRegistro/Delete/{id}")).StatusCode);
        // GetFromJsonAsync throws on a non-success status, so GetById must answer a missing id
        // with a success status and the message in the envelope.
        var lido = await client.GetFromJsonAsync<ApiDataService<PortariaRegistro>>($"api/PortariaRegistro/GetById/{id}");
        Assert.Equal("Registro não encontrado.", lido!.MessageError);

        var response = await client.DeleteAsync($"api/PortariaRegistro/Delete/{id}");
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Equal("Registro não encontrado.", (await Read<bool>(response)).MessageError);
    }

    [Fact]
    public async Task The_events_of_a_registro_come_in_order_of_time()
    {
        var registro = Registro("P-600");
        app.Db<AppDbContextRaldaren>(db => db.PortariaRegistros.Add(registro));
        var agora = DateTime.Now;
        // The newer event is added first, so the ascending result checked below comes from the
        // service's ordering and not from insertion order.
        app.Db<AppDbContextRaldaren>(db => db.PortariaEvento.AddRange(
            new PortariaEvento { REGISTROID = registro.REGISTROID, DATAEVENTO = agora },
            new PortariaEvento { REGISTROID = registro.REGISTROID, DATAEVENTO = agora.AddHours(-1) }));

        var service = app.Services.CreateScope().ServiceProvider.GetRequiredService<IPortariaRegistroService>();
        var eventos = await service.GetEventosByRegistroIdAsync(registro.REGISTROID);
        Assert.Equal(new[] { agora.AddHours(-1), agora }, eventos.Data!.Select(e => e.DATAEVENTO), new DateTimeComparer());

        // No record has id -1, so the service must report an error.
        Assert.True((await service.GetEventosByRegistroIdAsync(-1)).IsError);
    }

    /// <summary>
    /// Two dates count as equal when they are less than 1 ms apart; the constant hash code keeps
    /// hashing from separating values that Equals would match.
    /// </summary>
    private class DateTimeComparer : IEqualityComparer<DateTime>
    {
        public bool Equals(DateTime a, DateTime b) => Math.Abs((a - b).TotalMilliseconds) < 1;
        public int GetHashCode(DateTime d) => 0;
    }
}
