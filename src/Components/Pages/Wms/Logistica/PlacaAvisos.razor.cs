/*
 * Builds a warehouse page by hand-coding its render tree: a selectable menu on the left and, on
 * the right, a panel titled after the chosen option. Only option 1 shows an edit form bound to a
 * Pelrotia model, whose text fields write straight into that model. A valid submit posts the model
 * through the injected view model, disables the print button while the call is pending, and
 * reports the outcome in a snackbar. SelectedValue is the state shared by both panels: the menu
 * writes it, and the title, check-mark colours and form visibility read it on each render.
 */
using Domain.Models.ReportManagerDesigner;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace PRINOVEL.Components.Pages.Wms.Logistica
{
    /// <summary>
    /// Sequence numbers below are fixed literals because Blazor's diff matches frames across
    /// renders by them; each ChildContent lambda gets its own builder, so numbering can restart
    /// inside it.
    /// </summary>
    [Route("/wms/logistica/placa-aviso")]
    public class PlacaAvisos : ComponentBase
    {
        private const string CheckIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";
        private const string NotificationIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 16.5c-.83 0-1.5-.67-1.5-1.5h3c0 .83-.67 1.5-1.5 1.5zm5-2.5H7v-1l1-1v-2.61C8 9.27 9.03 7.47 11 7v-.5c0-.57.43-1 1-1s1 .43 1 1V7c1.97.47 3 2.28 3 4.39V14l1 1v1z\"/>";

        [Inject]
        private ISnackbar Snackbar { get; set; }
        [Inject]
        private PRINOVEL.Components.ViewModels.PlacaAvisosViewModel _viewModel { get; set; }
        /// <summary>
        /// Holds the menu value, 1 to 4; starting at 1 makes the form visible on first render.
        /// </summary>
        public int SelectedValue = 1;
        /// <summary>
        /// Form model, edited in place by the text-field setters and posted as-is on submit.
        /// </summary>
        public Pelrotia _pelrotiaSelected = new Pelrotia();
        /// <summary>
        /// Source of the form-panel titles, looked up by SelectedValue.
        /// </summary>
        public PlacaDeAviso _placaDeAviso = new PlacaDeAviso();

        /// <summary>
        /// True while a submit is awaiting the service; bound to the print button's Disabled
        /// parameter.
        /// </summary>
        private bool success;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudContainer>(0);
            builder.AddComponentParameter(1, "Class", "mt-16 d-flex justify-center");
            builder.AddComponentParameter(2, "MaxWidth", MaxWidth.Small);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudGrid>(4);
                container.AddComponentParameter(5, "Spacing", 5);
                container.AddComponentParameter(6, "Class", "mt-16");
                container.AddComponentParameter(7, "Justify", Justify.Center);
                container.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(9);
                    // MudBlazor's grid has 12 columns: at xs both items take 12 and stack, while
                    // from sm up they take 4 and 5, so 9 columns sit side by side, centred by
                    // Justify.Center.
                    grid.AddComponentParameter(10, "xs", 12);
                    grid.AddComponentParameter(11, "sm", 4);
                    grid.AddComponentParameter(12, "md", 4);
                    grid.AddAttribute(13, "ChildContent", (RenderFragment)RenderMenu);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(14);
                    grid.AddComponentParameter(15, "xs", 12);
                    grid.AddComponentParameter(16, "sm", 5);
                    grid.AddComponentParameter(17, "md", 5);
                    grid.AddComponentParameter(18, "Class", "pl-sm-4");
                    grid.AddAttribute(19, "ChildContent", (RenderFragment)RenderForm);
                    grid.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderMenu(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Outlined", false);
            builder.AddComponentParameter(2, "Elevation", 1);
            builder.AddComponentParameter(3, "Class", "pa-4");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                RenderTitle(paper, "Placa de Avisos");

                paper.OpenComponent<MudList<int>>(10);
                paper.AddComponentParameter(11, "Dense", true);
                paper.AddComponentParameter(12, "SelectionMode", SelectionMode.SingleSelection);
                // Manual two-way binding: the list gets the current value, and the callback writes
                // the user's choice back.
                paper.AddComponentParameter(13, "SelectedValue", SelectedValue);
                paper.AddComponentParameter(14, "SelectedValueChanged",
                    EventCallback.Factory.Create<int>(this, value => SelectedValue = value));
                paper.AddAttribute(15, "ChildContent", (RenderFragment)(list =>
                {
                    RenderOption(list, 1, "Formagás");
                    RenderOption(list, 2, "Posição");
                    RenderOption(list, 3, "Identificação de Itens");
                    RenderOption(list, 4, "Local de Estoque");
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one menu entry whose Value is what MudList reports through SelectedValueChanged
        /// when the entry is clicked.
        /// </summary>
        private void RenderOption(RenderTreeBuilder builder, int value, string text)
        {
            builder.OpenComponent<MudListItem<int>>(0);
            builder.AddComponentParameter(1, "Value", value);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(3, "div");
                item.AddAttribute(4, "class", "d-flex");

                item.OpenComponent<MudText>(5);
                item.AddAttribute(6, "ChildContent", (RenderFragment)(label => label.AddContent(7, text)));
                item.CloseComponent();

                item.OpenComponent<MudText>(8);
                item.AddComponentParameter(9, "Class", "ml-auto");
                item.AddAttribute(10, "ChildContent", (RenderFragment)(mark =>
                {
                    mark.OpenComponent<MudIcon>(11);
                    mark.AddComponentParameter(12, "Icon", CheckIcon);
                    // Colour is decided at render time: with SelectedValue 3, only the entry built
                    // with value 3 gets Success and the other three get Default.
                    mark.AddComponentParameter(13, "Color", SelectedValue == value ? Color.Success : Color.Default);
                    mark.CloseComponent();
                }));
                item.CloseComponent();

                item.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "pa-4");
            builder.AddComponentParameter(2, "Elevation", 1);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                // The title is Item2 of the first entry in _placaDeAviso.PlacaDeAvisoList whose
                // Item1 equals the selected value.
                RenderTitle(paper, _placaDeAviso.PlacaDeAvisoList.FirstOrDefault(x => x.Item1 == SelectedValue).Item2);

                // Values 2 to 4 show only the title; no form is rendered for them.
                if (SelectedValue.Equals(1))
                {
                    paper.OpenComponent<EditForm>(10);
                    paper.AddComponentParameter(11, "Model", _pelrotiaSelected);
                    paper.AddComponentParameter(12, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                    // EditForm builds an EditContext around _pelrotiaSelected; the context
                    // argument is not used in the content.
                    paper.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                    {
                        // Validates the model's data-annotation attributes, so OnValidSubmit fires
                        // only when every rule passes.
                        form.OpenComponent<DataAnnotationsValidator>(14);
                        form.CloseComponent();

                        form.OpenComponent<MudGrid>(15);
                        form.AddComponentParameter(16, "Spacing", 3);
                        form.AddAttribute(17, "ChildContent", (RenderFragment)(grid =>
                        {
                            // Each field receives an expression naming the model property (used by
                            // MudBlazor to tie validation messages to it), the current value, and
                            // a setter that writes edits back.
                            RenderTextField(grid, "Descricao", () => _pelrotiaSelected.Descricao, _pelrotiaSelected.Descricao, value => _pelrotiaSelected.Descricao = value);
                            RenderTextField(grid, "Cabecalho", () => _pelrotiaSelected.Cabecalho, _pelrotiaSelected.Cabecalho, value => _pelrotiaSelected.Cabecalho = value);
                            RenderTextField(grid, "Corpo", () => _pelrotiaSelected.Corpo, _pelrotiaSelected.Corpo, value => _pelrotiaSelected.Corpo = value);
                            RenderTextField(grid, "Rodape1", () => _pelrotiaSelected.Rodape1, _pelrotiaSelected.Rodape1, value => _pelrotiaSelected.Rodape1 = value);
                            RenderTextField(grid, "Rodape2", () => _pelrotiaSelected.Rodape2, _pelrotiaSelected.Rodape2, value => _pelrotiaSelected.Rodape2 = value);

                            grid.OpenComponent<MudItem>(20);
                            grid.AddComponentParameter(21, "xs", 12);
                            grid.AddComponentParameter(22, "Class", "d-flex align-center justify-space-between mt-4");
                            grid.AddAttribute(23, "ChildContent", (RenderFragment)(actions =>
                            {
                                actions.OpenComponent<MudButton>(24);
                                // Being a submit button, it triggers EditForm validation rather
                                // than calling a handler directly.
                                actions.AddComponentParameter(25, "ButtonType", ButtonType.Submit);
                                actions.AddComponentParameter(26, "Variant", Variant.Filled);
                                actions.AddComponentParameter(27, "Disabled", success);
                                actions.AddComponentParameter(28, "Color", Color.Primary);
                                actions.AddComponentParameter(29, "Class", "ml-auto");
                                actions.AddAttribute(30, "ChildContent", (RenderFragment)(caption => caption.AddContent(31, "Imprimir")));
                                actions.CloseComponent();
                            }));
                            grid.CloseComponent();
                        }));
                        form.CloseComponent();
                    }));
                    paper.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        private static void RenderTitle(RenderTreeBuilder builder, string text)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h5);
            builder.AddComponentParameter(2, "Class", "mb-4");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, text)));
            builder.CloseComponent();
        }

        private void RenderTextField(RenderTreeBuilder builder, string label, Expression<Func<string>> field, string value, Action<string> setValue)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "sm", 12);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudTextField<string>>(4);
                item.AddComponentParameter(5, "Label", label);
                item.AddComponentParameter(6, "For", field);
                item.AddComponentParameter(7, "Value", value);
                item.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }
     
        /// <summary>
        /// Runs only after validation succeeds; the handler reads the model directly rather than
        /// the EditContext.
        /// </summary>
        private async Task OnValidSubmit(EditContext context)
        {
            // The Print button stays disabled until the service call returns.
            success = true;

           

            // Awaiting yields, and Blazor re-renders at that point, so the button appears disabled
            // before the response arrives.
            var result = await _viewModel.PostPlacaAvisoPelrotiaAsync(_pelrotiaSelected);

            // Clearing the flag before the handler ends lets the re-render after completion enable
            // the button again.
            success = false;

            // The position is set on the Snackbar service's configuration, not on this message
            // alone, just before adding it.
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomEnd;
            // Text is result.MessageError, or "Erro desconhecido" when it is null; for example,
            // IsError false with a null message shows that fallback text with Success severity.
            Snackbar.Add(result.MessageError ?? "Erro desconhecido",
                         result.IsError ? Severity.Error : Severity.Success,
                         config => {
                             config.Icon = NotificationIcon;
                             // Icon colour follows the same IsError test as the severity, so both
                             // always agree.
                             config.IconColor = result.IsError
                                 ? Color.Error
                                 : Color.Success;
                             config.IconSize = Size.Large;
                         });
        }
    }
}
