/*
 * Calls the login, menu-permission and gate endpoints over HTTP. It checks the JWT claims the
 * logins return, the differing error texts of the mobile and web logins, and how permissions are
 * grouped. It also shows that the gate endpoints answer 401 without a valid token, 403 without the
 * module's permission and 200 with it. PostAsync posts with a fresh unauthenticated client and
 * reads the body as ApiDataService<string>, whose Data holds the token on success.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Models;
using Domain.Shared;
using PRINOVEL.Context;

namespace PRINOVEL.Tests;

[Collection("App")]
public class LoginTests(AppFactory app)
{
    private async Task<ApiDataService<string>> PostAsync(string url, object user)
    {
        var response = await app.CreateClient().PostAsJsonAsync(url, user);
        return (await response.Content.ReadFromJsonAsync<ApiDataService<string>>())!;
    }

    [Fact]
    public async Task Mobile_login_answers_a_token_with_the_users_claims_and_refuses_a_wrong_password()
    {
        var ok = await PostAsync("api/Login", new UserMobile { Username = "teste", Password = AppFactory.Senha, Environment = EnvironmentEnum.Desenvolvimento });
        Assert.False(ok.IsError);
        // ReadJwtToken only parses the token without checking its signature; these lines check the
        // claim contents, which are "Key:value" strings.
        var token = new JwtSecurityTokenHandler().ReadJwtToken(ok.Data);
        Assert.Equal("Id:500", token.Subject);
        Assert.Equal("Name:Usuário Teste", token.Claims.First(c => c.Type == "unique_name").Value);
        // Desenvolvimento arrives as "Environment:2", and Producao in the web test as
        // "Environment:1".
        Assert.Equal("Environment:2", token.Claims.First(c => c.Type == "Environment").Value);

        // Environment is left unset on the failing requests, and an unknown user gets the same
        // text as a wrong password.
        var wrong = await PostAsync("api/Login", new UserMobile { Username = "teste", Password = "errada" });
        Assert.True(wrong.IsError);
        Assert.Equal("Erro de login e senha.", wrong.MessageError);

        var unknown = await PostAsync("api/Login", new UserMobile { Username = "ninguem", Password = "x" });
        Assert.Equal("Erro de login e senha.", unknown.MessageError);
    }

    [Fact]
    public async Task Web_login_answers_a_token_and_its_own_error_texts()
    {
        var ok = await PostAsync("api/Login/PostWeb", new UserWeb { Username = "teste", Password = AppFactory.Senha, Environment = EnvironmentEnum.Producao });
        Assert.False(ok.IsError);
        Assert.Equal("Login realizado com sucesso!", ok.MessageError);
        Assert.Equal("Environment:1", new JwtSecurityTokenHandler().ReadJwtToken(ok.Data).Claims.First(c => c.Type == "Environment").Value);

        var wrong = await PostAsync("api/Login/PostWeb", new UserWeb { Username = "teste", Password = "errada" });
        // The web endpoint has its own text for a wrong password, unlike the mobile text above.
        Assert.Equal("Falha não conhecida 0001.", wrong.MessageError);
    }

    [Fact]
    public async Task The_stored_hash_sent_as_the_password_is_refused()
    {
        // Sending the stored hash itself as the password is refused by both endpoints, with texts
        // that differ from the wrong-password ones; the mobile text here has no final period.
        var web = await PostAsync("api/Login/PostWeb", new UserWeb { Username = "teste", Password = HandleThePassword.Crypt(AppFactory.Senha) });
        Assert.Equal((true, "Ocorreu um erro durante o login!"), (web.IsError, web.MessageError));

        var mobile = await PostAsync("api/Login", new UserMobile { Username = "teste", Password = HandleThePassword.Crypt(AppFactory.Senha) });
        Assert.Equal((true, "Erro de login e senha"), (mobile.IsError, mobile.MessageError));
    }

    [Fact]
    public async Task Empty_username_or_password_is_answered_404_by_the_controller()
    {
        // A whitespace-only password counts as empty, and the controller answers 404 with the
        // message in the body.
        var response = await app.CreateClient().PostAsJsonAsync("api/Login/PostWeb", new UserWeb { Username = "teste", Password = " " });
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Equal("Sua requisição contem campos nulos.", (await response.Content.ReadFromJsonAsync<ApiDataService<string>>())!.MessageError);
    }

    [Fact]
    public async Task Menu_permissions_are_grouped_by_code_and_empty_for_an_unknown_user()
    {
        var client = app.CreateClient();
        var itens = await client.GetFromJsonAsync<List<PermissaoUsuarioDto>>("api/Login/GetItemsMenuUsers?id=500");
        // One entry per module, ordered by code, because the test user holds every module.
        Assert.Equal(Enum.GetValues<Modulos>().Select(m => (int)m).Order(), itens!.Select(i => i.IdCod));

        // Adds another permission row with the PlacaAvisos code; the list still holds that code
        // only once, so entries are grouped by code.
        app.Db<AppDbContextRaldaren>(db => db.PermissaoUsuario.Add(new PermissaoUsuario { IdUsuario = 1, IdCod = (int)Modulos.PlacaAvisos, IdPermissao = 2, Nivel = 1 }));
        itens = await client.GetFromJsonAsync<List<PermissaoUsuarioDto>>("api/Login/GetItemsMenuUsers?id=500");
        Assert.Single(itens!, i => i.IdCod == (int)Modulos.PlacaAvisos);

        // An unknown user id gives an empty list rather than an error.
        Assert.Empty((await client.GetFromJsonAsync<List<PermissaoUsuarioDto>>("api/Login/GetItemsMenuUsers?id=999"))!);
    }

    [Fact]
    public async Task Portaria_needs_a_valid_token_and_the_modules_permission()
    {
        var anonymous = app.CreateClient();
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("api/PortariaRegistro/GetAtivos")).StatusCode);

        var forged = app.CreateClient();
        var token = (await PostAsync("api/Login/PostWeb", new UserWeb { Username = "teste", Password = AppFactory.Senha })).Data!;
        // Replacing the last four characters changes the signature, so the token fails validation
        // and the request gets 401.
        forged.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token[..^4] + "AAAA");
        Assert.Equal(HttpStatusCode.Unauthorized, (await forged.GetAsync("api/PortariaRegistro/GetAtivos")).StatusCode);

        // A user who can sign in but lacks the module's permission gets 403, not 401.
        var semAcesso = await app.ClientAsync("semacesso");
        Assert.Equal(HttpStatusCode.Forbidden, (await semAcesso.GetAsync("api/PortariaRegistro/GetAtivos")).StatusCode);

        var client = await app.ClientAsync();
        // The create answer is not checked; the call only ensures the list has a row before GetAll
        // is expected to return 200.
        await client.PostAsJsonAsync("api/PortariaRegistro/PostCreate", new PortariaRegistro { MATRICULA = "L-1", DOCUMENTO = "D-L1", COLABORADOR_CONDUTOR = "Ana", DEPARTAMENTO_EMPRESA = "RH", TIPO = TipoRegistroPortaria.Colaborador });
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("api/PortariaRegistro/GetAll")).StatusCode);
    }
}
