/*
 * Wires and starts the app: MudBlazor interactive server components and API controllers in one
 * host, three Npgsql contexts, JWT bearer validation and scoped services. View models reach the
 * controllers through an HttpClient aimed at the app's own base address, so pages call this same
 * process over HTTP. Each database is created if missing before the pipeline runs.
 */
using System.Text;
using Infrastructure.Repositories;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using MudBlazor.Services;
using PRINOVEL.Components;
using PRINOVEL.Components.ViewModels;
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using PRINOVEL.InterfaceTeste;
using PRINOVEL.Repositories;
using PRINOVEL.Services;
using PRINOVEL.ServiceTeste;

// The services write DateTime.Now into timestamp columns.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);
// Serves the packages' and framework's web assets from the build output in every environment.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddControllers();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();

// Each context reads its own named connection string and is resolved by type, so the three can
// point at different databases.
builder.Services.AddDbContext<AppDbContextOmega>(o => o.UseNpgsql(builder.Configuration.GetConnectionString("Omega")));
builder.Services.AddDbContext<AppDbContextOmegaTeste>(o => o.UseNpgsql(builder.Configuration.GetConnectionString("OmegaTeste")));
builder.Services.AddDbContext<AppDbContextRaldaren>(o => o.UseNpgsql(builder.Configuration.GetConnectionString("Raldaren")));

var jwt = builder.Configuration.GetSection("JwtSettings");
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    // Claims keep the names LoginService writes: sub, unique_name, Level, Environment.
    options.MapInboundClaims = false;
    // The key is the UTF-8 bytes of JwtSettings:Secret; issuer and audience must match the
    // configured values and expired tokens are rejected.
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuer = true,
        ValidIssuer = jwt["Issuer"],
        ValidateAudience = true,
        ValidAudience = jwt["Audience"],
        ValidateLifetime = true,
        ValidateIssuerSigningKey = true,
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt["Secret"]!))
    };
});
builder.Services.AddAuthorization();

builder.Services.AddScoped<ILoginService, LoginService>();
builder.Services.AddScoped<IPortariaRegistroService, PortariaRegistroService>();
builder.Services.AddScoped<IReportManagerDesignerService, ReportManagerDesignerService>();
builder.Services.AddScoped<IAuditoriaEmailService, AuditoriaEmailService>();
builder.Services.AddScoped<IDepositoService, DepositoService>();
builder.Services.AddScoped<IEnderecoService, EnderecoService>();
builder.Services.AddScoped<IEPLTService, EPLTService>();
builder.Services.AddScoped<IESTQService, ESTQService>();
builder.Services.AddScoped<IEtiquetaService, EtiquetaService>();
builder.Services.AddScoped<IInventarioService, InventarioService>();
// Each service has a Teste counterpart registered under its own interface; callers pick one by the
// interface they inject.
builder.Services.AddScoped<IDepositoTesteService, DepositoTesteService>();
builder.Services.AddScoped<IEnderecoTesteService, EnderecoTesteService>();
builder.Services.AddScoped<IEPLTTesteService, EPLTTesteService>();
builder.Services.AddScoped<IESTQTesteService, ESTQTesteService>();
builder.Services.AddScoped<IEtiquetaTesteService, EtiquetaTesteService>();
builder.Services.AddScoped<IInventarioTesteService, InventarioTesteService>();
builder.Services.AddScoped<AccessService>();

// Scoped means one instance per circuit in interactive server rendering, so SessionState and the
// token are shared by every component of one user's connection.
builder.Services.AddScoped<ITokenStorage, TokenStorage>();
builder.Services.AddScoped<SessionState>();
// BaseAddress comes from NavigationManager, so relative routes such as
// api/PortariaRegistro/GetAtivos resolve to this app; resolving it where NavigationManager is not
// initialized throws.
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(sp.GetRequiredService<NavigationManager>().BaseUri) });
builder.Services.AddScoped<PortariaRegistroViewModel>();
builder.Services.AddScoped<PlacaAvisosViewModel>();
builder.Services.AddScoped<AuditoriaViewModel>();

var app = builder.Build();

// EnsureCreated builds the schema only when the database does not exist; an existing database is
// left as is, with no migrations applied.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<AppDbContextOmega>().Database.EnsureCreated();
    scope.ServiceProvider.GetRequiredService<AppDbContextOmegaTeste>().Database.EnsureCreated();
    scope.ServiceProvider.GetRequiredService<AppDbContextRaldaren>().Database.EnsureCreated();
}

// Authentication runs before authorization so the bearer user is set when endpoints are checked.
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();

app.MapStaticAssets();
app.MapControllers();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();

public partial class Program { }
