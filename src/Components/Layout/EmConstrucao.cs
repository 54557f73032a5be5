/*
 * Placeholder page served at /em-construcao inside the main layout. A full-viewport container
 * centers an avatar image, a short message and a button that navigates back to the home route. It
 * keeps no state besides that target route and renders the same tree every time.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using MudBlazor.Services;
using PRINOVEL;
using PRINOVEL.Components;

namespace PRINOVEL.Components.Layout;

[Route("/em-construcao")]
[Layout(typeof(MainLayout))]
public class EmConstrucao : ComponentBase
{
    [Inject] private NavigationManager Navigation { get; set; } = null!;

    /// <summary>
    /// Target of the button's navigation; "/" is the application's root.
    /// </summary>
    string route = "/";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudContainer>(0);
        builder.AddComponentParameter(1, "Class", "d-flex flex-column align-center justify-center");
        builder.AddComponentParameter(2, "Style", "height: 100vh;");
        // The flex classes on the container stack the three children in a column and center them
        // both ways within the 100vh height.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<MudAvatar>(4);
            container.AddComponentParameter(5, "Size", Size.Large);
            container.AddComponentParameter(6, "Class", "mb-8");
            container.AddComponentParameter(7, "Style", "width: 200px; height: 200px;");
            container.AddAttribute(8, "ChildContent", (RenderFragment)(avatar =>
            {
                avatar.OpenComponent<MudImage>(9);
                // The browser resolves this relative path against the page URL, so at
                // /em-construcao it loads /imagens/engineer.png.
                avatar.AddComponentParameter(10, "Src", "../imagens/engineer.png");
                avatar.AddComponentParameter(11, "Style", "object-fit: contain;");
                avatar.CloseComponent();
            }));
            container.CloseComponent();

            container.OpenComponent<MudText>(12);
            container.AddComponentParameter(13, "Typo", Typo.subtitle1);
            container.AddComponentParameter(14, "Class", "text-center mb-8");
            container.AddComponentParameter(15, "Style", "max-width: 600px;");
            container.AddAttribute(16, "ChildContent", (RenderFragment)(text =>
                text.AddContent(17, "Estamos trabalhando duro para trazer esta funcionalidade em breve!")));
            container.CloseComponent();

            container.OpenComponent<MudButton>(18);
            container.AddComponentParameter(19, "Variant", Variant.Filled);
            container.AddComponentParameter(20, "Color", Color.Primary);
            // NavigateTo without forceLoad goes to the route through client-side routing instead
            // of a full page reload.
            container.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo(route)));
            container.AddComponentParameter(22, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>");
            container.AddComponentParameter(23, "Class", "mt-4");
            container.AddComponentParameter(24, "Size", Size.Large);
            container.AddAttribute(25, "ChildContent", (RenderFragment)(label =>
                label.AddContent(26, "Voltar para a página inicial")));
            container.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(27, "<style>\r\n    .construction-image {\r\n    animation: bounce 2s infinite alternate;\r\n    }\r\n\r\n    @keyframes bounce {\r\n    from {\r\n    transform: translateY(0);\r\n    }\r\n\r\n    to {\r\n    transform: translateY(-15px);\r\n    }\r\n    }\r\n</style>");
    }
}
