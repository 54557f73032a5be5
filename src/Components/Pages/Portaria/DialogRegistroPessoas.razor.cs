/*
 * Builds a MudBlazor dialog that holds an edit form bound to the Selected object, with four text
 * fields, a submit button and a cancel button. Each field reads its value from Selected and writes
 * edits straight back into it, so the object handed in by the opener is changed in place even when
 * the dialog ends as cancelled. A valid submit runs OnValidSubmit. It chooses create or update by
 * RegistroID, calls the injected view model, passes the outcome to the inherited Snackbar helper
 * and closes the dialog. The opener receives the returned data on success and a cancelled result
 * otherwise.
 */
using PRINOVEL.Components.ViewModels;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Linq.Expressions;

namespace PRINOVEL.Components.Pages.Portaria
{
    public class DialogRegistroPessoas : InteractiveServerBase
    {
        /// <summary>
        /// Filled in by MudBlazor when this component is shown through its dialog service. Both
        /// closing paths, submit and Cancel, go through this instance.
        /// </summary>
        [CascadingParameter]
        private IMudDialogInstance MudDialog { get; set; } = null!;

        [Parameter]
        public string ContentText { get; set; } = null!;

        [Parameter]
        public TipoRegistroEnum TipoRegistro { get; set; }

        [Parameter]
        public string ButtonText { get; set; } = null!;

        [Parameter]
        public PortariaRegistroColaboradorDto Selected { get; set; }

        [Parameter]
        public Color Color { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The integer arguments are sequence numbers that the Blazor renderer uses to match
            // frames between renders. They are kept as fixed literals that increase in source
            // order, including inside the nested fragments.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(2);
                // Selected must be set by the opener. EditForm needs a non-null Model, and the
                // field bindings below read Selected's properties directly.
                content.AddAttribute(3, "Model", Selected);
                // Called only after the form's validation passes. A submit with validation errors
                // never reaches the view model.
                content.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
                // The EditContext argument is not used inside the fragment. The nested builders
                // only lay out components.
                content.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    // Checks the data-annotation attributes on Selected's properties during
                    // submit. This is what lets OnValidSubmit be skipped when a field is invalid.
                    form.OpenComponent<DataAnnotationsValidator>(6);
                    form.CloseComponent();

                    form.OpenComponent<MudGrid>(7);
                    form.AddAttribute(8, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(9);
                        // A span of 12 on both breakpoints makes the card take the full width on
                        // every screen size.
                        grid.AddAttribute(10, "xs", 12);
                        grid.AddAttribute(11, "md", 12);
                        grid.AddAttribute(12, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudCard>(13);
                            item.AddAttribute(14, "ChildContent", (RenderFragment)(card =>
                            {
                                card.OpenComponent<MudCardContent>(15);
                                card.AddAttribute(16, "ChildContent", (RenderFragment)(fields =>
                                {
                                    fields.OpenComponent<MudTextField<string>>(17);
                                    fields.AddAttribute(18, "Label", "Nome");
                                    fields.AddAttribute(19, "Placeholder", "Digite o nome");
                                    fields.AddAttribute(20, "Variant", Variant.Outlined);
                                    fields.AddAttribute(21, "Margin", Margin.Dense);
                                    // The For expression identifies which model property this
                                    // field represents, so validation messages for
                                    // ColaboradorCondutor appear under it.
                                    fields.AddAttribute(22, "For", (Expression<Func<string>>)(() => Selected.ColaboradorCondutor));
                                    // Value and ValueChanged together form a manual two-way
                                    // binding. Without ValueChanged, typed text would never reach
                                    // Selected.
                                    fields.AddAttribute(23, "Value", Selected.ColaboradorCondutor);
                                    fields.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Selected.ColaboradorCondutor = value));
                                    fields.CloseComponent();

                                    fields.OpenComponent<MudTextField<string>>(25);
                                    fields.AddAttribute(26, "Label", "Documento");
                                    fields.AddAttribute(27, "Class", "mt-3");
                                    fields.AddAttribute(28, "Variant", Variant.Outlined);
                                    fields.AddAttribute(29, "Margin", Margin.Dense);
                                    fields.AddAttribute(30, "For", (Expression<Func<string>>)(() => Selected.Documento));
                                    fields.AddAttribute(31, "Value", Selected.Documento);
                                    fields.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Selected.Documento = value));
                                    fields.CloseComponent();

                                    fields.OpenComponent<MudTextField<string>>(33);
                                    fields.AddAttribute(34, "Label", "Matricula");
                                    fields.AddAttribute(35, "Class", "mt-3");
                                    fields.AddAttribute(36, "Variant", Variant.Outlined);
                                    fields.AddAttribute(37, "Margin", Margin.Dense);
                                    fields.AddAttribute(38, "For", (Expression<Func<string>>)(() => Selected.Matricula));
                                    fields.AddAttribute(39, "Value", Selected.Matricula);
                                    fields.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Selected.Matricula = value));
                                    fields.CloseComponent();

                                    fields.OpenComponent<MudTextField<string>>(41);
                                    fields.AddAttribute(42, "Label", "Departamento");
                                    fields.AddAttribute(43, "Class", "mt-3");
                                    fields.AddAttribute(44, "Variant", Variant.Outlined);
                                    fields.AddAttribute(45, "Margin", Margin.Dense);
                                    fields.AddAttribute(46, "For", (Expression<Func<string>>)(() => Selected.DepartamentoEmpresa));
                                    fields.AddAttribute(47, "Value", Selected.DepartamentoEmpresa);
                                    fields.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Selected.DepartamentoEmpresa = value));
                                    fields.CloseComponent();
                                }));
                                card.CloseComponent();

                                card.OpenComponent<MudCardActions>(49);
                                card.AddAttribute(50, "ChildContent", (RenderFragment)(actions =>
                                {
                                    actions.OpenComponent<MudButton>(51);
                                    // As a submit button inside the EditForm, it triggers
                                    // validation and then OnValidSubmit, so it needs no OnClick
                                    // handler.
                                    actions.AddAttribute(52, "ButtonType", ButtonType.Submit);
                                    actions.AddAttribute(53, "Variant", Variant.Filled);
                                    // This is the Color parameter supplied by the opener, not a
                                    // MudBlazor enum constant.
                                    actions.AddAttribute(54, "Color", Color);
                                    actions.AddAttribute(55, "ChildContent", (RenderFragment)(text => text.AddContent(56, ButtonText)));
                                    actions.CloseComponent();

                                    actions.OpenComponent<MudButton>(57);
                                    // This button is not a submit button, so it closes the dialog
                                    // without running validation.
                                    actions.AddAttribute(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                                    actions.AddAttribute(59, "Variant", Variant.Text);
                                    actions.AddAttribute(60, "ChildContent", (RenderFragment)(text => text.AddContent(61, "Cancelar")));
                                    actions.CloseComponent();
                                }));
                                card.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private async Task OnValidSubmit(EditContext context)
        {
            ApiDataService<PortariaRegistro> operation = new();
            // A RegistroID of 0 takes the Post path. Any other value, for example 42, takes the
            // Put path for that id.
            if(Selected.RegistroID == 0)
            {

                operation = await _viewModel.PostPortariaRegistroColaboradorAsync(Selected);
            }
            else
            {
                operation = await _viewModel.PutPortariaRegistroColaboradorAsync(Selected);
            }

            // Inside this method, Color.Error and Color.Success resolve to MudBlazor's Color enum
            // members, not the Color parameter, under C#'s same-name member rule. The same
            // MessageError text is shown whether the call failed or succeeded; only severity and
            // colour change.
            Snackbar(operation.MessageError, operation.IsError ? Severity.Error : Severity.Success, operation.IsError ? Color.Error : Color.Success);

            if (!operation.IsError)
            {
                // The opener can read the record returned by the view model from the dialog
                // result's Data.
                MudDialog.Close(DialogResult.Ok(operation.Data));
            }
            else
            {
                // On failure the dialog still closes, but as cancelled, so the opener cannot tell
                // a failed save apart from the user pressing Cancel.
                MudDialog.Close(DialogResult.Cancel());
            }
        }

        /// <summary>
        /// Resolved from dependency injection before the component first renders.
        /// </summary>
        [Inject]
        private PortariaRegistroViewModel _viewModel { get; set; }

        /// <summary>
        /// Closes as cancelled. Values already typed stay in Selected, because the bindings wrote
        /// them immediately.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();
    }
}
