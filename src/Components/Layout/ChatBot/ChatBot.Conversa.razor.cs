/*
 * Renders a floating chat widget through a hand-built render tree. When closed, it shows a hover
 * label and a floating button. When open, it shows a panel with a header, a message list and an
 * input row. Messages live in an observable collection whose Add events, hooked in OnInitialized,
 * re-render the component and ask JavaScript to scroll the list down, so adding a message is all a
 * method needs to do to show it. Replies come from a fixed keyword table: SendMessage records the
 * user's text, waits half a second, picks a reply key by substring matching and appends the bot's
 * answer, while the welcome reply is added after the first render.
 */
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.JSInterop;

namespace PRINOVEL.Components.Layout;
public partial class ChatBot : ComponentBase, IDisposable
{
    /// <summary>
    /// Set by dependency injection; the null! initializer only silences the nullable warning until
    /// injection runs.
    /// </summary>
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    /// <summary>
    /// Chooses which of the two branches in BuildRenderTree is emitted, and is flipped only by
    /// ToggleChat.
    /// </summary>
    private bool IsOpen = false;
    private string NewMessage = string.Empty;
    /// <summary>
    /// Captured only while the open panel renders the message div, so before the first open it
    /// holds the default reference, and that default is what ScrollToBottom passes to JavaScript.
    /// </summary>
    private ElementReference messagesContainer;
    /// <summary>
    /// Null until the text field first renders in the open panel; SendMessage dereferences it,
    /// which holds because its only callers are controls inside that panel.
    /// </summary>
    private MudTextField<string>? messageField;
    private DotNetObjectReference<ChatBot>? dotNetHelper;
    /// <summary>
    /// Set and cleared by the floating button's mouse handlers and read in BuildRenderTree to add
    /// the show class, which the CSS turns into a fade and slide of the label.
    /// </summary>
    private bool isHovered = false;
    private string chatText = "Como posso te ajudar?";

    // Classe de mensagem
    private class ChatMessage
    {
        public string Text { get; set; } = string.Empty;
        public bool IsUser { get; set; }
    }

    // Classe de respostas
    private class ChatBotResponses
    {
        /// <summary>
        /// Lowercases the key before lookup, so GetResponse("Welcome") finds the welcome entry; a
        /// key absent from the table returns the fallback text instead of throwing, while a null
        /// key throws from ToLower.
        /// </summary>
        public string GetResponse(string key)
        {
            return IvoneResponses.TryGetValue(key.ToLower(), out var response)
                ? response
                : IvoneResponses["fallback"];
        }

        /// <summary>
        /// Every key is lowercase, which the lowered lookup in GetResponse depends on; the fallback
        /// entry must stay, because GetResponse indexes it directly and would throw
        /// KeyNotFoundException without it.
        /// </summary>
        public Dictionary<string, string> IvoneResponses = new()
    {
            { "welcome", "Boa tarde! Eu sou o Pedro, seu assistente virtual. 😊\n\nComo posso te ajudar hoje?\n\nVocê pode perguntar sobre:\n- Status de pedidos\n- Informações de conta\n- Suporte técnico\n- Pagamentos\n\nDigite sua dúvida ou 'ajuda' para opções." },
            { "ajuda", "Claro! Posso ajudar com:\n\n1. Pedidos - consultar status\n2. Conta - alterar dados\n3. Suporte - problemas técnicos\n4. Pagamentos - informações\n\nDigite o número ou assunto que deseja." },
            { "pedidos", "Para consultar pedidos, preciso que você informe seu número de pedido ou CPF." },
            { "conta", "Área da conta:\n\nO que deseja fazer?\n- Alterar senha\n- Atualizar cadastro\n- Ver meus dados\n\nDigite sua opção." },
            { "suporte", "Para suporte técnico:\n\n1. Descreva o problema\n2. Informe mensagens de erro (se houver)\n3. Nos diga que dispositivo está usando" },
            { "pagamentos", "Informações sobre pagamentos:\n\n• Formas aceitas: Cartão, Boleto, PIX\n• Prazos: até 3 dias úteis\n• Problemas? Descreva sua situação" },
            { "fallback", "Desculpe, não entendi completamente. Poderia reformular ou digitar 'ajuda' para ver as opções?" }
    };
    }

    /// <summary>
    /// Display order is insertion order; the handler set in OnInitialized reacts to each Add, so
    /// messages must be appended with Add, and replacing the collection would drop that handler.
    /// </summary>
    private ObservableCollection<ChatMessage> Messages = new();
    private ChatBotResponses ivoneResponses = new();

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can match frames between
    /// renders; inside the message loop the same numbers repeat for every message, as usual for a
    /// loop. The style block is emitted in both the closed and the open state.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<style>\r\n    .chat-box {\r\n    position: fixed;\r\n    bottom: 80px;\r\n    right: 20px;\r\n    width: 385px;\r\n    height: 500px;\r\n    display: flex;\r\n    flex-direction: column;\r\n    z-index: 1000;\r\n    border-radius: 12px;\r\n    overflow: hidden;\r\n    }\r\n\r\n    .chat-messages {\r\n    flex-grow: 1;\r\n    overflow-y: auto;\r\n    margin: 0;\r\n    padding: 8px;\r\n    scroll-behavior: smooth;\r\n    }\r\n\r\n    .chat-message {\r\n    max-width: 85%;\r\n    padding: 8px 12px;\r\n    margin-bottom: 8px;\r\n    border-radius: 18px;\r\n    word-wrap: break-word;\r\n    }\r\n\r\n    .chat-message.user {\r\n    align-self: flex-end;\r\n    background-color: var(--mud-palette-primary);\r\n    color: var(--mud-palette-primary-text);\r\n    }\r\n\r\n    .chat-message.bot {\r\n    align-self: flex-start;\r\n    background-color: var(--mud-palette-grey-light);\r\n    }\r\n\r\n    .chat-header {\r\n    background-color: var(--mud-palette-primary);\r\n    color: var(--mud-palette-primary-text);\r\n    }\r\n\r\n    .fade-slide-in {\r\n        position: relative;\r\n        opacity: 0;\r\n        transform: translateX(20px);\r\n        transition: opacity 0.3s ease, transform 0.3s ease;\r\n        white-space: nowrap;\r\n        background-color: var(--mud-palette-tertiary);\r\n        color: var(--mud-palette-tertiary-text);\r\n        padding: 0 20px;\r\n        font-weight: 500;\r\n        font-size: 0.9rem;\r\n        text-align: end;\r\n        line-height: 40px;\r\n        height: 40px;\r\n        min-width: 220px;\r\n        text-align: center;\r\n        margin-right: -30px;\r\n        box-shadow: 0 1px 4px rgba(0,0,0,0.2);\r\n        /* Bordas arredondadas à esquerda */\r\n        border-top-left-radius: 20px;\r\n        border-bottom-left-radius: 20px;\r\n        /* Borda côncava à direita com recorte */\r\n        clip-path: path(\"M20,0 H180 A20,20 0 0,1 180,40 H20 A20,20 0 0,1 20,0 Z\");\r\n    }\r\n\r\n\r\n\r\n        .fade-slide-in.show {\r\n            opacity: 1;\r\n            transform: translateX(0);\r\n        }\r\n\r\n\r\n\r\n</style>");

        if (!IsOpen)
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "style", "position: fixed; bottom: 20px; right: 30px; z-index: 1000; display: flex; align-items: center;");
            builder.OpenElement(3, "span");
            // With isHovered false the class lacks show, leaving the label transparent and shifted
            // 20px to the right by the fade-slide-in rule.
            builder.AddAttribute(4, "class", "fade-slide-in " + (isHovered ? "show" : ""));
            builder.AddContent(5, chatText);
            builder.CloseElement();
            builder.OpenComponent<MudFab>(6);
            builder.AddComponentParameter(7, "Color", Color.Tertiary);
            builder.AddComponentParameter(8, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H4c-1.1 0-1.99.9-1.99 2L2 22l4-4h14c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2zM6 9h12v2H6V9zm8 5H6v-2h8v2zm4-6H6V6h12v2z\"/>");
            // The same ToggleChat handler is wired to the close icon in the header, so both
            // buttons flip IsOpen.
            builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleChat));
            builder.AddComponentParameter(10, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseOver));
            builder.AddComponentParameter(11, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseOut));
            builder.CloseComponent();
            builder.CloseElement();
        }

        if (IsOpen)
        {
            builder.OpenComponent<MudPaper>(12);
            builder.AddComponentParameter(13, "Elevation", 12);
            builder.AddComponentParameter(14, "Class", "chat-box");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudStack>(16);
                paper.AddComponentParameter(17, "Row", true);
                paper.AddComponentParameter(18, "Justify", Justify.SpaceBetween);
                paper.AddComponentParameter(19, "AlignItems", AlignItems.Center);
                paper.AddComponentParameter(20, "Class", "chat-header px-4 py-2");
                paper.AddAttribute(21, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudText>(22);
                    header.AddComponentParameter(23, "Typo", Typo.h6);
                    header.AddAttribute(24, "ChildContent", (RenderFragment)(title => title.AddContent(25, "Pedro - Assistente Virtual")));
                    header.CloseComponent();

                    header.OpenComponent<MudIconButton>(26);
                    header.AddComponentParameter(27, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>");
                    header.AddComponentParameter(28, "Color", Color.Inherit);
                    header.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleChat));
                    header.CloseComponent();
                }));
                paper.CloseComponent();

                paper.OpenComponent<MudDivider>(30);
                paper.CloseComponent();

                paper.OpenElement(31, "div");
                paper.AddAttribute(32, "class", "chat-messages");
                // Runs each time this div renders, refreshing the reference that ScrollToBottom
                // passes to JavaScript.
                paper.AddElementReferenceCapture(33, element => messagesContainer = element);
                foreach (var msg in Messages)
                {
                    paper.OpenComponent<MudChat>(34);
                    // User messages sit on the end side and bot messages on the start side.
                    paper.AddComponentParameter(35, "ChatPosition", msg.IsUser ? ChatBubblePosition.End : ChatBubblePosition.Start);
                    paper.AddAttribute(36, "ChildContent", (RenderFragment)(chat =>
                    {
                        chat.OpenComponent<MudChatBubble>(37);
                        // msg is the per-iteration foreach variable, so each bubble's fragment
                        // keeps its own message text even though the fragment runs later.
                        chat.AddAttribute(38, "ChildContent", (RenderFragment)(bubble => bubble.AddContent(39, msg.Text)));
                        chat.CloseComponent();
                    }));
                    paper.CloseComponent();
                }
                paper.CloseElement();

                paper.OpenComponent<MudDivider>(40);
                paper.CloseComponent();

                paper.OpenComponent<MudStack>(41);
                paper.AddComponentParameter(42, "Row", true);
                paper.AddComponentParameter(43, "Class", "px-3 py-2");
                paper.AddAttribute(44, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenComponent<MudTextField<string>>(45);
                    input.AddComponentParameter(46, "Placeholder", "Digite sua mensagem...");
                    input.AddComponentParameter(47, "Variant", Variant.Outlined);
                    // Immediate makes ValueChanged fire on each input rather than on blur, which
                    // keeps NewMessage, and with it the send button's Disabled state, current
                    // while typing.
                    input.AddComponentParameter(48, "Immediate", true);
                    input.AddComponentParameter(49, "Class", "w-full");
                    // Only the Enter key sends; SendMessage's whitespace check makes Enter on an
                    // empty field do nothing.
                    input.AddComponentParameter(50, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, async (KeyboardEventArgs e) =>
                    {
                        if (e.Key == "Enter")
                        {
                            await SendMessage();
                        }
                    }));
                    input.AddComponentParameter(51, "Value", NewMessage);
                    input.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
                    {
                        NewMessage = value;
                    }));
                    // Stores the field instance that SendMessage later clears.
                    input.AddComponentReferenceCapture(58, field => messageField = (MudTextField<string>)field);
                    input.CloseComponent();

                    input.OpenComponent<MudIconButton>(53);
                    input.AddComponentParameter(54, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M2.01 21L23 12 2.01 3 2 10l15 2-15 2z\"/>");
                    // Evaluated at render time; each ValueChanged callback re-renders the
                    // component, so the button enables as soon as NewMessage holds non-whitespace
                    // text.
                    input.AddComponentParameter(55, "Disabled", string.IsNullOrWhiteSpace(NewMessage));
                    input.AddComponentParameter(56, "Color", Color.Primary);
                    input.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SendMessage)));
                    input.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Only on the first render, creates the object reference released in Dispose and adds the
    /// welcome reply, whose Add goes through the CollectionChanged handler and so re-renders the
    /// widget.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            dotNetHelper = DotNetObjectReference.Create(this);
            AddBotMessage(ivoneResponses.GetResponse("welcome"));
            await ScrollToBottom();
        }
    }

    protected override void OnInitialized()
    {
        // Only Add actions react; InvokeAsync runs StateHasChanged on the renderer's context,
        // since Add is also reached from continuations such as the one after the delay in
        // SendMessage. The scroll is awaited after the re-render so the new bubble is in the page
        // when it runs.
        Messages.CollectionChanged += async (sender, e) =>
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                await InvokeAsync(StateHasChanged);
                await ScrollToBottom();
            }
        };
    }

    /// <summary>
    /// Closing needs no scroll; opening scrolls once the panel has rendered.
    /// </summary>
    private async Task ToggleChat()
    {
        IsOpen = !IsOpen;
        if (IsOpen)
        {
            // Yielding lets the open panel render first, so the scroll finds the message list.
            await Task.Yield();
            await ScrollToBottom();
        }
    }

    private async Task SendMessage()
    {
        // Empty or whitespace-only input is ignored, so no blank user bubble is added.
        if (string.IsNullOrWhiteSpace(NewMessage)) return;

        // The text is copied before NewMessage is cleared, because the reply is chosen from this
        // copy after the delay.
        var userMessage = NewMessage;
        AddUserMessage(NewMessage);
        NewMessage = string.Empty;
        // Clears the visible field as well as the bound string.
        await messageField!.Clear();

        await Task.Delay(500);
        // The reply answers this call's own message, even when another was sent during the pause.
        string botResponse = ProcessUserInput(userMessage);

        AddBotMessage(botResponse);
    }

    /// <summary>
    /// Lowercases the input and tests keyword groups in a fixed order, returning on the first hit,
    /// so earlier groups win: "quero pagar meu pedido" contains both pedido and pagar but gets the
    /// pedidos reply. Matching is by substring, so compr covers compra and comprei, and conta also
    /// matches inside contato. The ajuda reply also answers the exact input "?", and anything
    /// unmatched gets the fallback.
    /// </summary>
    private string ProcessUserInput(string input)
    {
        string lowerInput = input.ToLower();

        if (lowerInput.Contains("pedido") || lowerInput.Contains("compr"))
            return ivoneResponses.GetResponse("pedidos");

        if (lowerInput.Contains("conta") || lowerInput.Contains("cadastro"))
            return ivoneResponses.GetResponse("conta");

        if (lowerInput.Contains("suporte") || lowerInput.Contains("problema"))
            return ivoneResponses.GetResponse("suporte");

        if (lowerInput.Contains("pagamento") || lowerInput.Contains("pagar"))
            return ivoneResponses.GetResponse("pagamentos");

        if (lowerInput.Contains("ajuda") || lowerInput == "?")
            return ivoneResponses.GetResponse("ajuda");

        return ivoneResponses.GetResponse("fallback");
    }

    /// <summary>
    /// Both helpers only append; rendering and scrolling follow from the collection's Add event.
    /// </summary>
    private void AddUserMessage(string text)
    {
        Messages.Add(new ChatMessage { Text = text, IsUser = true });
    }

    private void AddBotMessage(string text)
    {
        Messages.Add(new ChatMessage { Text = text, IsUser = false });
    }

    /// <summary>
    /// Calls a JavaScript function named scrollToBottom with the message div reference; any
    /// exception from the interop call is caught and written to the console, so it never reaches
    /// the Add handler or the caller.
    /// </summary>
    private async Task ScrollToBottom()
    {
        try
        {
            await JSRuntime.InvokeVoidAsync("scrollToBottom", messagesContainer);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao rolar: {ex.Message}");
        }
    }

    /// <summary>
    /// Releases the object reference created on first render; the null-conditional call covers
    /// disposal before any render.
    /// </summary>
    public void Dispose()
    {
        dotNetHelper?.Dispose();
    }

    /// <summary>
    /// The handlers only change the flag; the EventCallback created with this component as receiver
    /// re-renders it afterward, which applies or removes the show class.
    /// </summary>
    private void OnMouseOver() => isHovered = true;
    private void OnMouseOut() => isHovered = false;
}
