/*
 * Renders the gate, sign, email-send and audit pages with bUnit against the shared app. Results
 * are checked both in the markup and in the Raldaren database read through app.Db. RenderPage and
 * Send place each page beside the MudBlazor providers its layout would give, so dialogs, snackbars
 * and popovers render in the same tree the helpers search. ClickChip, FillDialog and ClickRow act
 * on that tree in the order a user would. Tests that depend on the gate table either reset it or
 * add their own rows first.
 */
using Bunit;
using Domain.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using PRINOVEL.Components.Pages.Auditoria;
using PRINOVEL.Components.Pages.Portaria;
using PRINOVEL.Components.Pages.Wms.Logistica;
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.DTOs;

namespace PRINOVEL.Tests;

[Collection("App")]
public class PageTests(AppFactory app)
{
    /// <summary>
    /// Shared timeout for every WaitForAssertion; page data loads asynchronously after the first
    /// render.
    /// </summary>
    private static readonly TimeSpan Espera = TimeSpan.FromSeconds(5);

    /// <summary>
    /// The page with the providers MainLayout gives it.
    /// </summary>
    private static IRenderedComponent<IComponent> RenderPage<T>(BunitContext ctx) where T : IComponent =>
        ctx.Render(builder =>
        {
            // Sequence numbers 0 to 3 only need to be distinct within this builder; the providers
            // come first, with the page as their sibling.
            builder.OpenComponent<MudPopoverProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudDialogProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<MudSnackbarProvider>(2);
            builder.CloseComponent();
            builder.OpenComponent<T>(3);
            builder.CloseComponent();
        });

    /// <summary>
    /// Only enabled chips are searched; First throws until a match appears, and WaitForAssertion
    /// retries on that, so the click waits for the chip.
    /// </summary>
    private static void ClickChip(IRenderedComponent<IComponent> cut, string text) =>
        cut.WaitForAssertion(() => cut.FindAll(".mud-chip:not(.mud-disabled)").First(c => c.TextContent.Contains(text)).Click(), Espera);

    private static void FillDialog(IRenderedComponent<IComponent> cut, params string[] values)
    {
        // Values go to the visible dialog inputs in order; giving fewer values than inputs leaves
        // the rest unchanged, as when only a new name is sent on update.
        var inputs = cut.FindAll(".mud-dialog input:not([type=hidden])");
        for (var i = 0; i < values.Length; i++)
            inputs[i].Change(values[i]);
        cut.Find(".mud-dialog form").Submit();
    }

    private static void ClickRow(IRenderedComponent<IComponent> cut, string text) =>
        cut.FindAll("tbody tr").First(r => r.TextContent.Contains(text)).Click();

    /// <summary>
    /// Queries the database on each call, so it sees changes saved by the page after earlier reads.
    /// </summary>
    private List<PortariaRegistro> Ativos() => app.Db<AppDbContextRaldaren>().PortariaRegistros.Where(r => r.ATIVO).ToList();

    [Fact]
    public async Task An_empty_gate_list_shows_the_grid_and_a_collaborator_added_there()
    {
        // ExecuteUpdate deactivates every row directly in the database, so the page starts with an
        // empty list and exactly one active row remains after the add.
        app.Db<AppDbContextRaldaren>().PortariaRegistros.ExecuteUpdate(s => s.SetProperty(r => r.ATIVO, false));
        await using var ctx = await Ui.SignedInAsync(app);
        var cut = RenderPage<EntryExitPersonPage>(ctx);
        cut.WaitForAssertion(() => Assert.Contains("COLABORADORES", cut.Markup), Espera);

        ClickChip(cut, "Adicionar");
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".mud-dialog form")), Espera);
        // The four values fill the dialog fields in order, starting with the name.
        FillDialog(cut, "Maria Souza", "RG-1", "W-100", "Portaria");

        cut.WaitForAssertion(() => Assert.Contains("Maria Souza", cut.Find("tbody").TextContent), Espera);
        Assert.Contains("Registro Maria Souza cadastrado com sucesso.", cut.Markup);
        Assert.Equal(TipoRegistroPortaria.Colaborador, Assert.Single(Ativos()).TIPO);
    }

    [Fact]
    public async Task The_gate_list_shows_the_active_collaborators_to_update_and_deactivate()
    {
        app.Db<AppDbContextRaldaren>(db => db.PortariaRegistros.Add(new PortariaRegistro
        {
            MATRICULA = "W-200", DOCUMENTO = "RG-2", COLABORADOR_CONDUTOR = "JOSE LIMA", DEPARTAMENTO_EMPRESA = "FROTA",
            TIPO = TipoRegistroPortaria.Colaborador, ATIVO = true, DATACADASTRO = DateTime.Now
        }));
        await using var ctx = await Ui.SignedInAsync(app);
        var cut = RenderPage<EntryExitPersonPage>(ctx);
        cut.WaitForAssertion(() => Assert.Contains("JOSE LIMA", cut.Find("tbody").TextContent), Espera);

        ClickRow(cut, "JOSE LIMA");
        ClickChip(cut, "Alterar");
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".mud-dialog form")), Espera);
        FillDialog(cut, "JOSE LIMA NETO");
        cut.WaitForAssertion(() => Assert.Contains("JOSE LIMA NETO", cut.Find("tbody").TextContent), Espera);
        Assert.Contains(Ativos(), r => r.COLABORADOR_CONDUTOR == "JOSE LIMA NETO");

        ClickRow(cut, "JOSE LIMA NETO");
        ClickChip(cut, "Deletar");
        // The confirmation dialog is awaited and its "Delete" button clicked; afterwards the row
        // is neither shown nor active.
        cut.WaitForAssertion(() => cut.FindAll(".mud-dialog button").First(b => b.TextContent.Contains("Delete")).Click(), Espera);
        cut.WaitForAssertion(() => Assert.DoesNotContain("JOSE LIMA NETO", cut.Find("tbody").TextContent), Espera);
        Assert.DoesNotContain(Ativos(), r => r.MATRICULA == "W-200");
    }

    [Fact]
    public async Task An_empty_field_is_refused_and_nothing_is_saved()
    {
        await using var ctx = await Ui.SignedInAsync(app);
        var cut = RenderPage<EntryExitPersonPage>(ctx);
        cut.WaitForAssertion(() => Assert.Contains("COLABORADORES", cut.Markup), Espera);
        var antes = app.Db<AppDbContextRaldaren>().PortariaRegistros.Count();

        ClickChip(cut, "Adicionar");
        cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".mud-dialog form")), Espera);
        // Only the name is filled, so validation asks for the document, the dialog stays open and
        // the row count is unchanged.
        FillDialog(cut, "Sem Documento");

        cut.WaitForAssertion(() => Assert.Contains("Informe o documento.", cut.Markup), Espera);
        Assert.NotEmpty(cut.FindAll(".mud-dialog form"));
        Assert.Equal(antes, app.Db<AppDbContextRaldaren>().PortariaRegistros.Count());
    }

    /// <summary>
    /// Holds every request of the client until it is opened.
    /// </summary>
    private class Portao : DelegatingHandler
    {
        /// <summary>
        /// Until SetResult is called, every request through this handler waits on this task.
        /// </summary>
        public TaskCompletionSource Aberto { get; } = new();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await Aberto.Task;
            return await base.SendAsync(request, cancellationToken);
        }
    }

    [Fact]
    public async Task The_sign_form_shows_the_report_services_answer()
    {
        var portao = new Portao();
        // The page's HTTP client is built with the handler, so its request stalls and the disabled
        // Imprimir button can be observed mid-request.
        await using var ctx = await Ui.SignedInAsync(app, http: app.CreateDefaultClient(portao));
        var cut = RenderPage<PlacaAvisos>(ctx);
        Assert.Contains("Identificação de Itens", cut.Markup);

        var inputs = cut.FindAll("form input:not([type=hidden])");
        // Every visible field gets a distinct value, "Campo 0", "Campo 1" and so on, so the form
        // submits.
        for (var i = 0; i < inputs.Count; i++)
            inputs[i].Change("Campo " + i);
        cut.Find("form").Submit();

        bool ImprimirDesabilitado() => cut.FindAll("button").Single(b => b.TextContent.Contains("Imprimir")).HasAttribute("disabled");
        cut.WaitForAssertion(() => Assert.True(ImprimirDesabilitado()), Espera);
        portao.Aberto.SetResult();

        var snackbar = ctx.Services.GetRequiredService<ISnackbar>();
        // Once released, the report call answers an error shown as one snackbar starting "Erro
        // COM: ", and the button is enabled again.
        cut.WaitForAssertion(() => Assert.Matches("^Erro COM: .+", Assert.Single(snackbar.ShownSnackbars).Message), Espera);
        cut.WaitForAssertion(() => Assert.False(ImprimirDesabilitado()), Espera);
    }

    [Fact]
    public async Task The_second_report_method_keeps_its_template_and_prints_it_beside()
    {
        const string modelo = @"C:\2025\Reporte_Manager\Exemplo.rep";
        // The template is written with known contents so the copy made by the second report method
        // can be compared with it.
        File.WriteAllText(modelo, "PLACA");
        try
        {
#pragma warning disable CA1416
            var resposta = await new PRINOVEL.Services.ReportManagerDesignerService().PostReportManagerDesignerAsync2(new ReportRequestDto());
#pragma warning restore CA1416
            // The call reports the COM component as missing, yet the template is unchanged and a
            // .pdf beside it holds the same text.
            Assert.Equal("Componente COM não encontrado", resposta.MessageError);
            Assert.Equal("PLACA", File.ReadAllText(modelo));
            Assert.Equal("PLACA", File.ReadAllText(Path.ChangeExtension(modelo, ".pdf")));
        }
        finally
        {
            // Runs in finally so both files are removed even when an assertion fails.
            File.Delete(modelo);
            File.Delete(Path.ChangeExtension(modelo, ".pdf"));
        }
    }

    /// <summary>
    /// The send page inside MainLayout2, which gives it only the popover provider.
    /// </summary>
    private static IRenderedComponent<IComponent> Send(BunitContext ctx, string email)
    {
        var cut = ctx.Render(builder =>
        {
            builder.OpenComponent<MudPopoverProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<SendEmailPage>(1);
            builder.CloseComponent();
        });
        // The first visible input takes the name and the second the address.
        var inputs = cut.FindAll("form input:not([type=hidden])");
        inputs[0].Change("Carlos");
        inputs[1].Change(email);
        cut.Find("form").Submit();
        return cut;
    }

    [Fact]
    public async Task An_email_is_sent_through_SMTP_and_audited()
    {
        await using var ctx = Ui.Context(app);
        var cut = Send(ctx, "carlos@example.com");

        cut.WaitForAssertion(() => Assert.Contains("Send", cut.Find("tbody").TextContent), Espera);
        var auditoria = app.Db<AppDbContextRaldaren>().AuditoriaEmail.Single(a => a.EmailDestinatario == "carlos@example.com");
        // A delivered send is shown as "Send" and audited as "Enviado" with no error message.
        Assert.Equal(("Enviado", null), (auditoria.StatusEnvio, auditoria.MensagemErro));
    }

    [Fact]
    public async Task A_failed_send_is_audited_and_shown_offline()
    {
        // A second host whose Smtp:Port setting is 1, so sends through it fail; its email service
        // is passed into the UI context, while the database stays the one read below.
        using var semServidor = app.WithWebHostBuilder(b => b.UseSetting("Smtp:Port", "1"));
        var service = semServidor.Services.CreateScope().ServiceProvider.GetRequiredService<IAuditoriaEmailService>();
        await using var ctx = Ui.Context(app, service);
        var cut = Send(ctx, "falha@example.com");

        // A failed send is shown as "Offline" and audited as "Falha" with an error message.
        cut.WaitForAssertion(() => Assert.Contains("Offline", cut.Find("tbody").TextContent), Espera);
        var auditoria = app.Db<AppDbContextRaldaren>().AuditoriaEmail.Single(a => a.EmailDestinatario == "falha@example.com");
        Assert.Equal("Falha", auditoria.StatusEnvio);
        Assert.NotNull(auditoria.MensagemErro);
    }

    [Fact]
    public async Task The_audit_list_shows_the_newest_first_and_filters()
    {
        // Send dates one and two years ahead sort both rows above those from other tests, so
        // "novo", two years ahead, comes first.
        app.Db<AppDbContextRaldaren>(db => db.AuditoriaEmail.AddRange(
            new AuditoriaEmail { EmailDestinatario = "antigo@example.com", StatusEnvio = "Enviado", DataEnvio = DateTime.Now.AddYears(1), CreatedAt = DateTime.Now, UpdatedAt = DateTime.Now },
            new AuditoriaEmail { EmailDestinatario = "novo@example.com", StatusEnvio = "Falha", DataEnvio = DateTime.Now.AddYears(2), CreatedAt = DateTime.Now, UpdatedAt = DateTime.Now }));
        await using var ctx = Ui.Context(app);
        var cut = RenderPage<AuditoriaEmailPage>(ctx);

        cut.WaitForAssertion(() => Assert.Contains("novo@example.com", cut.Find("tbody tr").TextContent), Espera);
        // Filtering on "antigo@" leaves one row, whose third cell holds the address.
        cut.Find(".mud-toolbar input").Input("antigo@");
        cut.WaitForAssertion(() => Assert.Equal("antigo@example.com", Assert.Single(cut.FindAll("tbody tr")).Children[2].TextContent), Espera);
    }
}
