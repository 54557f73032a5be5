using Bunit;
using Domain.Enums;
using Domain.Models;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using PRINOVEL.Components;
using PRINOVEL.Components.ViewModels;
using PRINOVEL.Interfaces;
using PRINOVEL.Repositories;

namespace PRINOVEL.Tests;

/// <summary>
/// A bunit context with the services the program registers for the web UI, its HttpClient
/// pointing at the test server.
/// </summary>
public static class Ui
{
    public static BunitContext Context(AppFactory app, IAuditoriaEmailService? auditoria = null, HttpClient? http = null)
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        ctx.Services.AddSingleton(http ?? app.CreateClient());
        ctx.Services.AddSingleton<ITokenStorage, TokenStorage>();
        ctx.Services.AddSingleton<SessionState>();
        ctx.Services.AddSingleton(auditoria ?? app.Service<IAuditoriaEmailService>());
        ctx.Services.AddScoped<PortariaRegistroViewModel>();
        ctx.Services.AddScoped<PlacaAvisosViewModel>();
        ctx.Services.AddScoped<AuditoriaViewModel>();
        return ctx;
    }

    /// <summary>
    /// The same context with the token of a web login of the given user already stored.
    /// </summary>
    public static async Task<BunitContext> SignedInAsync(AppFactory app, string user = "teste", HttpClient? http = null)
    {
        var ctx = Context(app, http: http);
        var login = await app.Service<ILoginService>().LoginPostAsync(new UserWeb { Username = user, Password = AppFactory.Senha, Environment = EnvironmentEnum.Producao });
        await ctx.Services.GetRequiredService<ITokenStorage>().SaveTokenAsync(login.Data!);
        return ctx;
    }
}
