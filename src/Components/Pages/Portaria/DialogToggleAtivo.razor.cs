/*
 * Shows a MudBlazor confirmation dialog with one line of text and two buttons, then reports the
 * user's choice through the cascaded dialog instance. Confirming closes with an Ok result carrying
 * true. The other button cancels, so the opener only needs to check whether the result was
 * cancelled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PRINOVEL.Components.Pages.Portaria
{
    public class DialogToggleAtivo : ComponentBase
    {
        [CascadingParameter]
        private IMudDialogInstance MudDialog { get; set; } = null!;

        [Parameter]
        public Color Color { get; set; }

        [Parameter]
        public string ContentText { get; set; } = string.Empty;
        [Parameter]
        public string ButtonText { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            // MudDialog takes separate DialogContent and DialogActions fragments, which are
            // rendered as the dialog's body and its button row.
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, ContentText)));
                content.CloseComponent();
            }));
            builder.AddAttribute(5, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(6);
                actions.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, "Cancel")));
                actions.CloseComponent();

                actions.OpenComponent<MudButton>(10);
                actions.AddAttribute(11, "Color", Color);
                actions.AddAttribute(12, "Variant", Variant.Filled);
                actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, ButtonText)));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The boolean true is the only data returned; the dialog itself changes no record.
        /// </summary>
        private void Submit() => MudDialog.Close(DialogResult.Ok(true));
        private void Cancel() => MudDialog.Cancel();
    }

}
