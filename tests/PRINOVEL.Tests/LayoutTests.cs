/*
 * Renders the UI components with bUnit against the shared app to check sign-in, session and
 * redirects, the permission-filtered menu, the chat bot and the under-construction page. Each test
 * opens its own context with Ui.Context, so a session filled in one test does not carry into
 * another. Asynchronous outcomes such as navigation after login or chat replies are awaited with
 * WaitForAssertion and a timeout.
 */
using Bunit;
using Domain.DTOs;
using Domain.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using PRINOVEL.Components;
using PRINOVEL.Components.Layout;
using PRINOVEL.Components.Layout.Menu;
using PRINOVEL.Components.Pages;

namespace PRINOVEL.Tests;

[Collection("App")]
public class LayoutTests(AppFactory app)
{
    private static void SignIn(IRenderedComponent<Login> cut, string user, string password)
    {
        // Depends on markup order: the first input takes the user and the second the password.
        var inputs = cut.FindAll("input");
        inputs[0].Change(user);
        inputs[1].Change(password);
        cut.Find("form").Submit();
    }

    [Fact]
    public async Task Sign_in_fills_the_session_and_goes_home()
    {
        await using var ctx = Ui.Context(app);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // Starting at /login means the later move to the root address can only come from a
        // successful sign-in.
        navigation.NavigateTo("/login");
        var cut = ctx.Render<Login>();
        SignIn(cut, "teste", AppFactory.Senha);

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/", navigation.Uri), TimeSpan.FromSeconds(5));
        var session = ctx.Services.GetRequiredService<SessionState>();
        Assert.Equal((500, "Usuário Teste"), (session.Id, session.Name));
        // The test user holds a permission for every Modulos value, so the menu list has one entry
        // per module.
        Assert.Equal(Enum.GetValues<Modulos>().Length, session.MenuItemsUsers.Count);
        Assert.Contains("Olá, Usuário Teste!", ctx.Render<Home>().Markup);
    }

    [Fact]
    public async Task A_wrong_password_shows_the_services_message_and_home_without_session_goes_to_login()
    {
        await using var ctx = Ui.Context(app);
        var cut = ctx.Render<Login>();
        SignIn(cut, "teste", "errada");
        // A wrong password shows the same text the PostWeb endpoint returns.
        cut.WaitForAssertion(() => Assert.Contains("Falha não conhecida 0001.", cut.Markup), TimeSpan.FromSeconds(5));

        // This context never signed in, so Home finds no session and navigates to /login.
        ctx.Render<Home>();
        Assert.Equal("http://localhost/login", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task The_menu_shows_only_the_permitted_pages()
    {
        await using var ctx = Ui.Context(app);
        // The session is set directly with PlacaAvisos only; the markup must show the WMS group
        // and the home link but neither Portaria nor Auditoria.
        ctx.Services.GetRequiredService<SessionState>().MenuItemsUsers = new() { new PermissaoUsuarioDto { IdCod = (int)Modulos.PlacaAvisos } };
        var markup = ctx.Render<NavMenu>().Markup;

        Assert.Contains("WMS", markup);
        Assert.DoesNotContain("Portaria", markup);
        Assert.DoesNotContain("Auditoria", markup);
        Assert.Contains("href=\"/\"", markup);

        // With only AuditoriaEmails granted, exactly one top-level entry is visible, and of its
        // two children only the second is visible.
        var menu = MenuBuilder.BuildMenu(new() { new PermissaoUsuarioDto { IdCod = (int)Modulos.AuditoriaEmails } });
        var auditoria = Assert.Single(menu, m => m.IsVisible);
        Assert.Equal(new[] { false, true }, auditoria.Children.Select(c => c.IsVisible));
    }

    [Fact]
    public async Task The_chat_answers_help_and_unknown_messages()
    {
        await using var ctx = Ui.Context(app);
        var cut = ctx.Render<ChatBot>();
        // The first button opens the chat, which starts with a greeting bubble.
        cut.Find("button").Click();
        cut.WaitForAssertion(() => Assert.Contains("Eu sou o Pedro", cut.Markup));

        // As a user types: the text, then the last key released.
        void Type(string text)
        {
            cut.Find("input").Input(text);
            cut.Find("input").KeyUp(text[^1].ToString());
        }

        Type("   ");
        // Enter after whitespace only sends nothing, so the greeting stays the single bubble.
        cut.Find("input").KeyUp("Enter");
        Assert.Single(cut.FindAll(".mud-chat"));

        // The field holds the typed text until the send empties it.
        Type("preciso de ajuda");
        var field = cut.FindComponent<MudTextField<string>>().Instance;
        Assert.Equal("preciso de ajuda", field.Text);
        cut.Find("input").KeyUp("Enter");
        cut.WaitForAssertion(() => Assert.Contains("Claro! Posso ajudar com:", cut.Markup), TimeSpan.FromSeconds(3));
        Assert.True(string.IsNullOrEmpty(field.Text));
        Type("xyz");
        // The last button in the box is the send button; it is enabled only once text is present.
        cut.WaitForAssertion(() => Assert.False(cut.FindAll(".chat-box button").Last().HasAttribute("disabled")));
        cut.FindAll(".chat-box button").Last().Click();
        cut.WaitForAssertion(() => Assert.Contains("Desculpe, não entendi completamente.", cut.Markup), TimeSpan.FromSeconds(3));
        // Five bubbles: the greeting (1), the help question and its reply (3), then "xyz" and its
        // fallback reply (5).
        Assert.Equal(5, cut.FindAll(".mud-chat").Count);

        // The header button closes the chat, which removes the whole box.
        cut.Find(".chat-header button").Click();
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".chat-box")));
    }

    [Fact]
    public async Task The_page_under_construction_returns_home()
    {
        await using var ctx = Ui.Context(app);
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // Navigating to the page first means the root address afterwards can only come from its
        // button.
        navigation.NavigateTo("/em-construcao");
        var cut = ctx.Render<EmConstrucao>();
        Assert.Contains("imagens/engineer.png", cut.Markup);
        cut.Find("button").Click();
        Assert.Equal("http://localhost/", navigation.Uri);
    }
}
