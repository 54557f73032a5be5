using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PRINOVEL.Components
{
    /// <summary>
    /// Base of the interactive pages and dialogs: the dialog service and a snackbar shortcut.
    /// </summary>
    public class InteractiveServerBase : ComponentBase
    {
        [Inject]
        protected IDialogService _dialogService { get; set; } = default!;

        [Inject]
        private ISnackbar SnackbarService { get; set; } = default!;

        protected void Snackbar(string? message, Severity severity, Color color)
        {
            SnackbarService.Add(message ?? string.Empty, severity, config => config.IconColor = color);
        }
    }
}
