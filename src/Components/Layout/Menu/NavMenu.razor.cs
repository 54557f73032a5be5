/*
 * Renders the side navigation panel: a header with a title and an avatar image, a Home link, then
 * one entry per visible menu item, each followed by a divider. OnInitialized builds the list from
 * the session's per-user menu items and keeps its visible top-level entries; rendering walks that
 * list and hands each item to BuildNavItem, which recurses through containers to produce groups
 * and links. The list is the only state shared between the two steps and is built once per
 * component instance, so later changes to the session's items are not picked up until the
 * component is created again.
 */
using Domain.Shared;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Text.Json;

namespace PRINOVEL.Components.Layout.Menu
{
    public class NavMenu : ComponentBase
    {
        /// <summary>
        /// Source of the per-user menu entries read once in OnInitialized.
        /// </summary>
        [Inject]
        private SessionState SessionState { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private Repositories.ITokenStorage TokenService { get; set; }

        [Parameter]
        public string Username { get; set; } = string.Empty;

        /// <summary>
        /// Starts empty so the render loop always has a list to enumerate; OnInitialized replaces
        /// it wholesale.
        /// </summary>
        private List<MenuItem> menuItems = new();

        /// <summary>
        /// Builds the panel by hand; the integer passed with each call is a sequence number the
        /// renderer uses to match nodes between renders, so each must stay fixed for its call site
        /// and unique within its builder when the structure is edited.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::MudBlazor.MudPaper>(0);
            __builder.AddComponentParameter(1, "Width", "250px");
            __builder.AddComponentParameter(2, "Class", "d-inline-flex py-3");
            __builder.AddComponentParameter(3, "Elevation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::MudBlazor.MudNavMenu>(5);
                __builder2.AddComponentParameter(6, "Class", "mud-width-full");
                __builder2.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenElement(8, "div");
                    __builder3.AddAttribute(9, "class", "d-flex align-center justify-space-between px-4");
                    __builder3.AddAttribute(10, "b-xvtd59p164");
                    __builder3.OpenComponent<global::MudBlazor.MudText>(11);
                    __builder3.AddComponentParameter(12, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h6));
                    __builder3.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(14, "GARREREN");
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(15, "\r\n            ");
                    __builder3.OpenComponent<global::MudBlazor.MudAvatar>(16);
                    __builder3.AddComponentParameter(17, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Primary));
                    __builder3.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<global::MudBlazor.MudImage>(19);
                        __builder4.AddComponentParameter(20, "Src", "../imagens/garreren_transparente.png");
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(21, "  \r\n        ");
                    __builder3.OpenComponent<global::MudBlazor.MudDivider>(22);
                    __builder3.AddComponentParameter(23, "Class", "my-2");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(24, "\r\n        \r\n\r\n        \r\n        ");
                    __builder3.OpenComponent<global::MudBlazor.MudNavLink>(25);
                    __builder3.AddComponentParameter(26, "Href", "/");
                    __builder3.AddComponentParameter(27, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>");
                    __builder3.AddComponentParameter(28, "Style", "color: black");
                    __builder3.AddAttribute(29, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.AddContent(30, "Home");
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(31, "\r\n        ");
                    __builder3.OpenComponent<global::MudBlazor.MudDivider>(32);
                    __builder3.AddComponentParameter(33, "Class", "my-2");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(34, "\r\n        ");
                    // A nested menu holds the dynamic entries so they always sit below the fixed
                    // Home link and its dividers.
                    __builder3.OpenComponent<global::MudBlazor.MudNavMenu>(35);
                    __builder3.AddAttribute(36, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // Only the top level is filtered here; children are filtered inside
                        // BuildNavItem. A divider follows every item, including a visible
                        // container with no visible children, which draws nothing, so it leaves
                        // two dividers side by side.
                        foreach (var item in menuItems.Where(x => x.IsVisible))
                        {
                            // Sequence 37 repeats on every pass, which is how one call site emits
                            // a variable number of sibling entries.
                            __builder4.AddContent(37, BuildNavItem(item));
                            __builder4.OpenComponent<global::MudBlazor.MudDivider>(38);
                            __builder4.AddComponentParameter(39, "Class", "my-2");
                            __builder4.CloseComponent();
                        }
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment instead of writing directly so it can serve both as loop content and
        /// as a group's child content. Example: a container with children [hidden link, visible
        /// link] yields a collapsed group holding only the visible link; with both children hidden
        /// it yields nothing at all.
        /// </summary>
        private RenderFragment BuildNavItem(MenuItem item) => builder =>
        {
            // Second visibility check, covering callers that pass an item without filtering first.
            if (!item.IsVisible)
                return;

            if (item.IsContainer)
            {
                // Só exibe o grupo se tiver pelo menos um filho visível
                if (item.Children.Any(x => x.IsVisible))
                {
                    builder.OpenComponent<MudNavGroup>(0);
                    builder.AddAttribute(1, "Title", item.Text);
                    builder.AddAttribute(2, "Icon", item.Icon);
                    builder.AddAttribute(3, "Expanded", false); // <-- sempre retraído
                    builder.AddAttribute(4, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        // Recursion lets containers nest to any depth, with the same visibility
                        // and non-empty rules applied at every level.
                        foreach (var sub in item.Children.Where(x => x.IsVisible))
                        {
                            childBuilder.AddContent(5, BuildNavItem(sub));
                        }
                    }));
                    builder.CloseComponent();
                    return;
                }
                // A container without a visible child renders nothing, not even its title.
                return;
            }

            // Reached only by non-containers.
            builder.OpenComponent<MudNavLink>(6);
            // Only non-containers read Url; a container's Url is never used here.
            builder.AddAttribute(7, "Href", item.Url);
            builder.AddAttribute(8, "Icon", item.Icon);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddContent(10, item.Text);
            }));
            builder.CloseComponent();
        };

        protected override void OnInitialized()
        {
            // Runs once before the first render. Only top-level entries are cut to visible ones;
            // hidden children inside containers stay in place and are skipped later by
            // BuildNavItem.
            menuItems = GetVisibleItems(MenuBuilder.BuildMenu(SessionState.MenuItemsUsers));
        }

        private List<MenuItem> GetVisibleItems(List<MenuItem> items)
        {
            // Shallow filter: each kept item retains its full Children list, hidden ones included.
            return items.Where(x => x.IsVisible).ToList();
        }
    }
}
