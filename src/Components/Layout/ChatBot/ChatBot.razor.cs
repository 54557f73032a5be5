using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Text.Json;

namespace PRINOVEL.Components.Layout;

public partial class ChatBot: ComponentBase
    {
    // Classes CSS padrão
    private string containerClass = "d-flex flex-column justify-end ma-0 pa-4";
    private string messageListClass = "overflow-y-auto";

    // Idioma dinâmico
    private string Language { get; set; } = "pt-BR";

    // Placeholder da caixa de texto
    private string inputPlaceholder = GettextCustom.Get("Mensagem...");

    // Fechar o chat quando pressiona ESC
    private async Task OnKeyDown(KeyboardEventArgs e)
    {
        if (e.Key == "Escape")
        {
            // Closing is done by the page script, so window.chatBot must already be loaded.
            await JSRuntime.InvokeVoidAsync("window.chatBot.CloseChat");
        }
    }

    // Envia a mensagem quando pressiona enter
    private async Task OnKeyPress(KeyboardEventArgs e)
    {
        if (e.Key == "Enter")
        {
            // Captura o elemento <input> do textfield
            await using var inputElement = await JSRuntime.InvokeAsync<IJSObjectReference>("document.querySelector", "input[type='text']");

            // Passa todo o texto do input
            var result = await JSRuntime.InvokeAsync<string>("window.chatBot.answerChat", inputElement);
        }
    }
}
