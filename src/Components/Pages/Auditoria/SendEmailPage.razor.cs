/*
 * A Blazor page, built by hand with RenderTreeBuilder, that collects a name and email, sends them
 * through the injected view model and lists each attempt in a filterable grid. The form edits the
 * shared auditoria object. A valid submit copies it into a request, awaits the view model, reports
 * the result in a snackbar, then appends a row to auditoriaList and resets the form. The success
 * flag is true only while the request is in flight; it disables the submit button and swaps its
 * label for a spinner. A row click stores the clicked item in _contextRow and opens _contextMenu
 * when that reference is set.
 */
using System.Linq.Expressions;
using PRINOVEL.Components.Layout;
using PRINOVEL.Components.ViewModels;
using Domain.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace PRINOVEL.Components.Pages.Auditoria;

[Layout(typeof(MainLayout2))]
[Route("/auditoria/send-email")]
public class SendEmailPage: ComponentBase
{
    #region Injections
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private AuditoriaViewModel _viewModel { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    #endregion

    #region Attributes
    /// <summary>
    /// Chooses which grid event opens the row menu: true wires it to the row context-menu (right)
    /// click, false to the ordinary row click.
    /// </summary>
    private bool _rightClick = true;
    /// <summary>
    /// Model bound to the EditForm and the two text fields; replaced with a fresh instance after
    /// every submit, which empties the form.
    /// </summary>
    private Domain.Models.Auditoria auditoria = new();
    /// <summary>
    /// In-memory rows shown by the grid; nothing is loaded at start, so it only holds entries added
    /// by submits on this page instance.
    /// </summary>
    private List<Domain.Models.Auditoria> auditoriaList = [];
    #endregion

    #region Rendering
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // PageTitle takes its text as a ChildContent fragment, so the title is passed as a
        // RenderFragment rather than a plain string parameter.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "PW - Auditoria")));
        builder.CloseComponent();

        builder.OpenComponent<MudThemeProvider>(2);
        builder.CloseComponent();
        builder.OpenComponent<MudDialogProvider>(3);
        builder.CloseComponent();
        builder.OpenComponent<MudSnackbarProvider>(4);
        builder.CloseComponent();

        builder.OpenComponent<MudContainer>(5);
        builder.AddComponentParameter(6, "Fixed", true);
        builder.AddComponentParameter(7, "Style", "background-color: #f5f5f5; width: 80%");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<MudGrid>(0);
            container.AddAttribute(1, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddComponentParameter(1, "xs", 12);
                grid.AddComponentParameter(2, "sm", 12);
                grid.AddAttribute(3, "ChildContent", (RenderFragment)RenderFormSection);
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(4);
                grid.AddComponentParameter(5, "xs", 12);
                grid.AddComponentParameter(6, "sm", 12);
                grid.AddComponentParameter(7, "Class", "d-flex justify-center flex-grow-1 gap-4");
                grid.AddAttribute(8, "ChildContent", (RenderFragment)RenderListSection);
                grid.CloseComponent();
            }));
            container.CloseComponent();
        }));
        builder.CloseComponent();

        // A global style block: it sets html and body to full height and makes body a flex
        // container, so the whole page is centred vertically.
        builder.AddMarkupContent(9, "<style>\r\n    html,\r\n    body {\r\n    height: 100%;\r\n    }\r\n\r\n    body {\r\n    display: flex;\r\n    align-items: center;\r\n    background-color: #f5f5f5;\r\n    }\r\n</style>");
    }

    private void RenderFormSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "d-flex justify-center flex-grow-1 gap-4");
        builder.AddComponentParameter(2, "Style", "background-color: #f5f5f5;");
        builder.AddComponentParameter(3, "Elevation", 0);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<EditForm>(0);
            paper.AddComponentParameter(1, "Model", auditoria);
            // EditForm invokes this callback only after the DataAnnotationsValidator below reports
            // no errors for the model.
            paper.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            // EditForm's ChildContent is a RenderFragment<EditContext>, hence the curried lambda;
            // the context argument is not used here.
            paper.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(0);
                form.CloseComponent();

                form.OpenComponent<MudGrid>(1);
                form.AddComponentParameter(2, "Style", "width:400px; background-color: #f5f5f5;");
                form.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(0);
                    grid.AddComponentParameter(1, "xs", 12);
                    grid.AddComponentParameter(2, "sm", 12);
                    grid.AddAttribute(3, "ChildContent", (RenderFragment)RenderCard);
                    grid.CloseComponent();
                }));
                form.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(0);
            card.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudForm>(0);
                content.AddComponentParameter(1, "Spacing", 2);
                content.AddAttribute(2, "ChildContent", (RenderFragment)(fields =>
                {
                    // Each field gets a lambda expression for validation binding, the current
                    // value and a setter. The sequence argument (0 for Name, 1 for Email) keeps
                    // the two regions distinct.
                    RenderTextField(fields, 0, () => auditoria.Name, "Name", auditoria.Name, value => auditoria.Name = value);
                    RenderTextField(fields, 1, () => auditoria.Email, "Email", auditoria.Email, value => auditoria.Email = value);
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardActions>(2);
            card.AddAttribute(3, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(0);
                actions.AddComponentParameter(1, "ButtonType", ButtonType.Submit);
                // Disabling the button while success is true blocks a second submit during the
                // awaited request.
                actions.AddComponentParameter(2, "Disabled", success);
                actions.AddComponentParameter(3, "Variant", Variant.Filled);
                actions.AddComponentParameter(4, "Color", Color.Primary);
                actions.AddComponentParameter(5, "Class", "ml-auto");
                actions.AddAttribute(6, "ChildContent", (RenderFragment)(button =>
                {
                    // The two branches use separate sequence numbers (0–6 versus 7–8), so the diff
                    // replaces the content cleanly when success flips.
                    if (success)
                    {
                        button.OpenComponent<MudProgressCircular>(0);
                        button.AddComponentParameter(1, "Class", "ms-n1");
                        button.AddComponentParameter(2, "Size", Size.Small);
                        button.AddComponentParameter(3, "Indeterminate", true);
                        button.CloseComponent();

                        button.OpenComponent<MudText>(4);
                        button.AddComponentParameter(5, "Class", "ms-2");
                        button.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Processing")));
                        button.CloseComponent();
                        // Returning here keeps the "Enviar" label from being rendered next to the
                        // spinner.
                        return;
                    }

                    button.OpenComponent<MudText>(7);
                    button.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Enviar")));
                    button.CloseComponent();
                }));
                actions.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTextField(RenderTreeBuilder builder, int sequence, Expression<Func<string>> field, string label, string value, Action<string> setValue)
    {
        // The region gives this helper its own sequence space, so its fixed numbers 0–7 can be
        // reused for every call without clashing in the caller's fragment.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<string>>(0);
        // MudBlazor uses the For expression to find validation messages for the bound property on
        // the EditForm's model.
        builder.AddComponentParameter(1, "For", field);
        builder.AddComponentParameter(2, "Required", true);
        builder.AddComponentParameter(3, "Label", label);
        builder.AddComponentParameter(4, "Variant", Variant.Outlined);
        builder.AddComponentParameter(5, "Margin", Margin.Dense);
        builder.AddComponentParameter(6, "Value", value);
        // Creating the callback with this as receiver makes the page re-render after each value
        // change, so the new value flows back through the Value parameter.
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderListSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDataGrid<Domain.Models.Auditoria>>(0);
        builder.AddComponentParameter(1, "Items", Auditorias);
        builder.AddComponentParameter(2, "Filterable", true);
        builder.AddComponentParameter(3, "Style", "width: 950px");
        // The two ternaries are complementary, so exactly one of RowContextMenuClick and RowClick
        // gets OpenMenuContent and the other gets a null delegate.
        builder.AddComponentParameter(4, "RowContextMenuClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<Domain.Models.Auditoria>>(this,
            _rightClick ? new Func<DataGridRowClickEventArgs<Domain.Models.Auditoria>, Task>(OpenMenuContent) : null));
        builder.AddComponentParameter(5, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<Domain.Models.Auditoria>>(this,
            !_rightClick ? new Func<DataGridRowClickEventArgs<Domain.Models.Auditoria>, Task>(OpenMenuContent) : null));
        builder.AddAttribute(6, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<PropertyColumn<Domain.Models.Auditoria, int>>(0);
            columns.AddComponentParameter(1, "Property", (Expression<Func<Domain.Models.Auditoria, int>>)(x => x.Id));
            columns.AddComponentParameter(2, "Title", "ID");
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<Domain.Models.Auditoria, string>>(3);
            columns.AddComponentParameter(4, "Property", (Expression<Func<Domain.Models.Auditoria, string>>)(x => x.Name));
            columns.AddComponentParameter(5, "Title", "Nome");
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<Domain.Models.Auditoria, string>>(6);
            columns.AddComponentParameter(7, "Property", (Expression<Func<Domain.Models.Auditoria, string>>)(x => x.Email));
            columns.AddComponentParameter(8, "Title", "Email");
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<Domain.Models.Auditoria>>(9);
            columns.AddComponentParameter(10, "Title", "Status");
            columns.AddComponentParameter(11, "CellTemplate", (RenderFragment<CellContext<Domain.Models.Auditoria>>)(context => cell =>
            {
                cell.OpenComponent<MudStack>(0);
                cell.AddComponentParameter(1, "Row", true);
                cell.AddAttribute(2, "ChildContent", (RenderFragment)(stack =>
                {
                    // Status holds whether the send failed (see OnValidSubmit). False shows a
                    // green "Send" chip and true a red "Offline" chip; the regions use different
                    // sequence numbers so switching between them is diffed as a replacement.
                    if (!context.Item.Status.Value)
                        RenderStatusChip(stack, 0, Color.Success, "Send");
                    else
                        RenderStatusChip(stack, 1, Color.Error, "Offline");
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void RenderStatusChip(RenderTreeBuilder builder, int sequence, Color color, string text)
    {
        // Same region technique as RenderTextField: the caller's sequence separates chips, and the
        // inner numbers stay fixed.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudChip<Domain.Models.Auditoria>>(0);
        builder.AddComponentParameter(1, "Color", color);
        builder.AddComponentParameter(2, "Size", Size.Small);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
    #endregion

    #region Methods
    /// <summary>
    /// The grid reads this on every render, so rows added to auditoriaList appear after the next
    /// re-render.
    /// </summary>
    private IEnumerable<Domain.Models.Auditoria> Auditorias => auditoriaList.AsEnumerable();

    private async Task OnValidSubmit(EditContext context)
    {
        // Setting the flag before the first await lets Blazor's automatic re-render at that await
        // show the spinner and disable the button.
        success = true;
        // Copying the fields into a separate object lets the form model be replaced later without
        // touching the data already sent or the new grid row.
        Domain.Models.Auditoria Request = new()
        {
            Name = auditoria.Name,
            Email = auditoria.Email
        };

        var result = await _viewModel.PostAuditoriaEnviarEmail(Request);

        // This changes the injected snackbar service's shared configuration, so later snackbars
        // from the same service also appear bottom-right.
        Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomEnd;
        Snackbar.Add
        (
            result.IsError ? result.MessageError : result.Data,
            result.IsError ? Severity.Error : Severity.Success,
            config =>
            {
                // Inline SVG path markup that MudBlazor renders as the snackbar icon.
                config.Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 16.5c-.83 0-1.5-.67-1.5-1.5h3c0 .83-.67 1.5-1.5 1.5zm5-2.5H7v-1l1-1v-2.61C8 9.27 9.03 7.47 11 7v-.5c0-.57.43-1 1-1s1 .43 1 1V7c1.97.47 3 2.28 3 4.39V14l1 1v1z\"/>";
                config.IconColor = result.IsError ? Color.Error : Color.Success;
                config.IconSize = Size.Large;
            }
        );

        // Ids continue from the last row rather than from a stored counter. An empty list gives 1;
        // if the last row has Id 3, the new row gets 4.
        Domain.Models.Auditoria novaAuditoria = new()
        {
            Id = (auditoriaList.Count == 0 ? 1 : auditoriaList.Last().Id + 1),
            Name = Request.Name,
            Email = Request.Email,
            Status = result.IsError
        };

        // The row is added whether or not the request failed; the Status chip is what
        // distinguishes the two outcomes.
        auditoriaList.Add(novaAuditoria);
        
        // A new instance clears both text fields. Because the EditForm Model changes, the form
        // also builds a fresh EditContext, which drops earlier validation messages.
        auditoria = new Domain.Models.Auditoria();

        success = false;
        // Requests a render so the cleared form, the re-enabled button and the new grid row show
        // up together.
        StateHasChanged();
    }

    private MudMenu _contextMenu;
    private Domain.Models.Auditoria _contextRow;

    private async Task OpenMenuContent(DataGridRowClickEventArgs<Domain.Models.Auditoria> args)
    {
        // The row is stored before the menu opens, so menu actions such as ShowHiddenInfo know
        // which item they act on.
        _contextRow = args.Item;
        if (_contextMenu != null)
            await _contextMenu.OpenMenuAsync(args.MouseEventArgs);
    }

    private void ShowHiddenInfo()
    {
        // Does nothing if no row has been clicked yet.
        if (_contextRow == null)
            return;
        Snackbar.Add($"Hidden information for {_contextRow.Email}: {_contextRow.Name}", Severity.Info);
    }
    #endregion

    /// <summary>
    /// True only between the start of OnValidSubmit and its final render; RenderCard reads it to
    /// disable the submit button and show the spinner.
    /// </summary>
    private bool success;
}
