/*
 * Renders a component whose entire output is one fixed h3 heading; it takes no parameters and
 * keeps no state.
 */
using PRINOVEL.Components.ViewModels;
using Domain.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PRINOVEL.Components.Pages.Portaria
{
    public class DialogDelete : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>DialogDelete</h3>");
        }
    }
}
