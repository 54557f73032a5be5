/*
 * Loads every e-mail audit record through the injected service when the page initializes, keeps
 * them ordered newest first and decides which rows match the current search text. LoadAuditorias
 * raises the loading flag around the fetch, then either replaces the list or shows the service's
 * error in a snackbar while leaving the previous list untouched. FilterFunc reads searchString on
 * each call, so it always reflects the text current at that moment.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using PRINOVEL.Interfaces;
using Domain.Entities;

namespace PRINOVEL.Components.Pages.Auditoria;

public partial class AuditoriaEmailPage : ComponentBase
{
    [Inject] private IAuditoriaEmailService AuditoriaEmailService { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;

    private List<AuditoriaEmail> auditorias = new();
    private bool loading = true;
    private string searchString = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        await LoadAuditorias();
    }

    private async Task LoadAuditorias()
    {
        loading = true;
        var response = await AuditoriaEmailService.GetAllAsync();
        if (!response.IsError && response.Data != null)
        {
            // Descending DataEnvio puts the newest send first: a record sent at 14:30 comes before
            // one sent at 09:15 on the same day.
            auditorias = response.Data.OrderByDescending(a => a.DataEnvio).ToList();
        }
        else
        {
            // The error's own message tells it from a table with no rows.
            Snackbar.Add(response.MessageError, Severity.Error);
        }
        loading = false;
    }

    /// <summary>
    /// Busca universal de e-mails — procura em TODOS os campos possíveis do objeto
    /// </summary>
    private bool FilterFunc(AuditoriaEmail auditoria)
    {
        if (string.IsNullOrWhiteSpace(searchString)) return true;
        // Lowercasing and trimming once makes every text comparison case-insensitive: input "
        // Falha " becomes "falha" and matches a StatusEnvio of "FALHA".
        var search = searchString.ToLower().Trim();

        // Dates are turned into text before matching, DataEnvio down to seconds and
        // CreatedAt/UpdatedAt only to minutes, so "14:30:15" can match DataEnvio alone; null text
        // fields are treated as empty strings and never match a non-empty search.
        return
            auditoria.Id.ToString().Contains(search) ||
            auditoria.DataEnvio.ToString("dd/MM/yyyy HH:mm:ss").Contains(search) ||
            auditoria.CreatedAt.ToString("dd/MM/yyyy HH:mm").Contains(search) ||
            auditoria.UpdatedAt.ToString("dd/MM/yyyy HH:mm").Contains(search) ||
            (auditoria.EmailDestinatario ?? "").ToLower().Contains(search) ||
            (auditoria.Assunto ?? "").ToLower().Contains(search) ||
            (auditoria.CorpoEmail ?? "").ToLower().Contains(search) ||
            (auditoria.StatusEnvio ?? "").ToLower().Contains(search) ||
            (auditoria.MensagemErro ?? "").ToLower().Contains(search) ||
            (auditoria.Origem ?? "").ToLower().Contains(search) ||
            (auditoria.ContextoOrigemId ?? "").ToLower().Contains(search) ||
            (auditoria.UsuarioRemetenteCPF ?? "").ToLower().Contains(search);
    }
}
