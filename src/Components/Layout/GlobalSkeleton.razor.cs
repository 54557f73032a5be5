/*
 * Draws a static loading placeholder: a grid of MudBlazor cards whose text and images are replaced
 * by grey skeleton bars. The layout is one wide card with a 300px block and three text bars, then
 * a row of three cards with 150px blocks, then a nested grid of three text-only cards. A single
 * method builds the whole tree by opening and closing MudBlazor components in strict nested order
 * and passing each level's children as a render fragment. The component has no parameters, fields,
 * state or branches, so every render produces the same markup.
 */
using Microsoft.AspNetCore.Components;

namespace PRINOVEL.Components.Layout{
    /// <summary>
    /// Takes no parameters and holds no fields, so a host only has to place the component where
    /// content is still loading; what it shows never depends on outside data.
    /// </summary>
    public class GlobalSkeleton : ComponentBase
    {
        /// <summary>
        /// Builds the tree in a single pass by calling Open, then parameters, then Close for each
        /// component, and nests children through ChildContent lambdas. The integer passed to each
        /// call is a sequence number that Blazor uses to match frames between renders, so each one
        /// must stay unique within this method and tied to the same line. Reusing one number for
        /// two frames can make diffing match the wrong frames. Because there are no branches, every
        /// call emits the same frames with the same numbers.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The outer MudGrid wraps every section, so the items below share its 12-column
            // layout.
            __builder.OpenComponent<MudBlazor.MudGrid>(0);
            // Each ChildContent lambda gets its own builder (__builder2, __builder3 and so on),
            // and frames must go to the builder of the current level; writing to an outer builder
            // from inside a lambda would place frames outside the parent component.
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // First section, the wide card. With xs set to 12 and no larger breakpoint given,
                // it takes all 12 columns at every screen width.
                __builder2.OpenComponent<MudBlazor.MudItem>(2);
                // TypeCheck returns the value it is given and fixes the parameter's type as int,
                // so MudItem receives an int for xs and not some other numeric type.
                __builder2.AddComponentParameter(3, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                __builder2.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    // Card for the wide section, holding a full-width rectangle and then a content
                    // area with three text bars.
                    __builder3.OpenComponent<MudBlazor.MudCard>(5);
                    __builder3.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // Rectangle skeleton standing in for a large image: 300px tall and as wide
                        // as the card (100%).
                        __builder4.OpenComponent<MudBlazor.MudSkeleton>(7);
                        __builder4.AddComponentParameter(8, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                        __builder4.AddComponentParameter(9, "Height", "300px");
                        __builder4.AddComponentParameter(10, "Width", "100%");
                        __builder4.CloseComponent();
                        // Literal whitespace between sibling components. It only adds text nodes
                        // to the DOM and has its own sequence number, so removing it leaves the
                        // other numbers valid.
                        __builder4.AddMarkupContent(11, "\r\n            ");
                        // Content area under the rectangle. Its three bars are stacked, and the
                        // widths of 80%, 60% and 90% keep them from lining up.
                        __builder4.OpenComponent<MudBlazor.MudCardContent>(12);
                        __builder4.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            // The first bar is the tallest in this card at 42px, standing in for a
                            // heading above the two 24px lines.
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(14);
                            __builder5.AddComponentParameter(15, "Width", "80%");
                            __builder5.AddComponentParameter(16, "Height", "42px");
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(17, "\r\n                ");
                            // The mt-2 spacing class adds a small top margin so this bar does not
                            // touch the one above.
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(18);
                            __builder5.AddComponentParameter(19, "Width", "60%");
                            __builder5.AddComponentParameter(20, "Height", "24px");
                            __builder5.AddComponentParameter(21, "Class", "mt-2");
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(22, "\r\n                ");
                            // Third bar, also spaced with mt-2, ends the wide card.
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(23);
                            __builder5.AddComponentParameter(24, "Width", "90%");
                            __builder5.AddComponentParameter(25, "Height", "24px");
                            __builder5.AddComponentParameter(26, "Class", "mt-2");
                            __builder5.CloseComponent();
                        }));
                        // Closes MudCardContent. Every Close must match the most recent Open at
                        // the same level, or the tree nests wrongly.
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                // Whitespace between the wide item and the row of three smaller items.
                __builder2.AddMarkupContent(27, "\r\n\r\n    \r\n    ");
                // Second section, first of three alike items. xs 12 gives full width on phones.
                // From the sm breakpoint up, sm 4 gives 4 of 12 columns, so the three items sit
                // side by side (3 × 4 = 12).
                __builder2.OpenComponent<MudBlazor.MudItem>(28);
                __builder2.AddComponentParameter(29, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                __builder2.AddComponentParameter(30, "sm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(4));
                __builder2.AddAttribute(31, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudCard>(32);
                    // mt-4 adds top margin so the row sits apart from the wide card above.
                    __builder3.AddComponentParameter(33, "Class", "mt-4");
                    __builder3.AddAttribute(34, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // 150px rectangle, half the height of the wide card's 300px block,
                        // standing in for each card's image.
                        __builder4.OpenComponent<MudBlazor.MudSkeleton>(35);
                        __builder4.AddComponentParameter(36, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                        __builder4.AddComponentParameter(37, "Height", "150px");
                        __builder4.AddComponentParameter(38, "Width", "100%");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(39, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudCardContent>(40);
                        __builder4.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            // Two bars follow: a 70% by 24px title line, then a full-width 16px
                            // line spaced by mt-2.
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(42);
                            __builder5.AddComponentParameter(43, "Width", "70%");
                            __builder5.AddComponentParameter(44, "Height", "24px");
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(45, "\r\n                ");
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(46);
                            __builder5.AddComponentParameter(47, "Width", "100%");
                            __builder5.AddComponentParameter(48, "Height", "16px");
                            __builder5.AddComponentParameter(49, "Class", "mt-2");
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(50, "\r\n\r\n    ");
                // Second card of the row, the same as the first except that its title bar is 60%
                // wide.
                __builder2.OpenComponent<MudBlazor.MudItem>(51);
                __builder2.AddComponentParameter(52, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                __builder2.AddComponentParameter(53, "sm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(4));
                __builder2.AddAttribute(54, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudCard>(55);
                    __builder3.AddComponentParameter(56, "Class", "mt-4");
                    __builder3.AddAttribute(57, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudBlazor.MudSkeleton>(58);
                        __builder4.AddComponentParameter(59, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                        __builder4.AddComponentParameter(60, "Height", "150px");
                        __builder4.AddComponentParameter(61, "Width", "100%");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(62, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudCardContent>(63);
                        __builder4.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(65);
                            __builder5.AddComponentParameter(66, "Width", "60%");
                            __builder5.AddComponentParameter(67, "Height", "24px");
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(68, "\r\n                ");
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(69);
                            __builder5.AddComponentParameter(70, "Width", "100%");
                            __builder5.AddComponentParameter(71, "Height", "16px");
                            __builder5.AddComponentParameter(72, "Class", "mt-2");
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(73, "\r\n\r\n    ");
                // Third card of the row, again the same structure with a 65% title bar; it fills
                // the last 4 of the 12 columns from sm up.
                __builder2.OpenComponent<MudBlazor.MudItem>(74);
                __builder2.AddComponentParameter(75, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                __builder2.AddComponentParameter(76, "sm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(4));
                __builder2.AddAttribute(77, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<MudBlazor.MudCard>(78);
                    __builder3.AddComponentParameter(79, "Class", "mt-4");
                    __builder3.AddAttribute(80, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<MudBlazor.MudSkeleton>(81);
                        __builder4.AddComponentParameter(82, "SkeletonType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.SkeletonType>(MudBlazor.SkeletonType.Rectangle));
                        __builder4.AddComponentParameter(83, "Height", "150px");
                        __builder4.AddComponentParameter(84, "Width", "100%");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(85, "\r\n            ");
                        __builder4.OpenComponent<MudBlazor.MudCardContent>(86);
                        __builder4.AddAttribute(87, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(88);
                            __builder5.AddComponentParameter(89, "Width", "65%");
                            __builder5.AddComponentParameter(90, "Height", "24px");
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(91, "\r\n                ");
                            __builder5.OpenComponent<MudBlazor.MudSkeleton>(92);
                            __builder5.AddComponentParameter(93, "Width", "100%");
                            __builder5.AddComponentParameter(94, "Height", "16px");
                            __builder5.AddComponentParameter(95, "Class", "mt-2");
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(96, "\r\n\r\n    \r\n    ");
                // Third section. It spans the full width at every size, and mt-6 gives it a larger
                // top gap than the mt-4 cards above.
                __builder2.OpenComponent<MudBlazor.MudItem>(97);
                __builder2.AddComponentParameter(98, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                __builder2.AddComponentParameter(99, "Class", "mt-6");
                __builder2.AddAttribute(100, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    // A nested grid splits this section's width into its own 12 columns, so the
                    // items below are sized against the section and not against the page.
                    __builder3.OpenComponent<MudBlazor.MudGrid>(101);
                    __builder3.AddAttribute(102, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        // xs 12, sm 6, md 4 worked through: on phones each card is full width
                        // (three rows). At sm each takes 6 of 12, so two share a row and the third
                        // wraps below. At md and up each takes 4 of 12, so all three fit on one
                        // row.
                        __builder4.OpenComponent<MudBlazor.MudItem>(103);
                        __builder4.AddComponentParameter(104, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddComponentParameter(105, "sm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(6));
                        __builder4.AddComponentParameter(106, "md", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(4));
                        __builder4.AddAttribute(107, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<MudBlazor.MudCard>(108);
                            __builder5.AddAttribute(109, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                // These cards have no rectangle, only a content area with a
                                // full-width 24px bar and a shorter 16px bar below it.
                                __builder6.OpenComponent<MudBlazor.MudCardContent>(110);
                                __builder6.AddAttribute(111, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.OpenComponent<MudBlazor.MudSkeleton>(112);
                                    __builder7.AddComponentParameter(113, "Width", "100%");
                                    __builder7.AddComponentParameter(114, "Height", "24px");
                                    __builder7.CloseComponent();
                                    __builder7.AddMarkupContent(115, "\r\n                        ");
                                    __builder7.OpenComponent<MudBlazor.MudSkeleton>(116);
                                    __builder7.AddComponentParameter(117, "Width", "80%");
                                    __builder7.AddComponentParameter(118, "Height", "16px");
                                    __builder7.AddComponentParameter(119, "Class", "mt-2");
                                    __builder7.CloseComponent();
                                }));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(120, "\r\n            ");
                        // Second nested card. It has the same breakpoints as the first, so the two
                        // share a row from sm up, and its lower bar is 70% wide.
                        __builder4.OpenComponent<MudBlazor.MudItem>(121);
                        __builder4.AddComponentParameter(122, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddComponentParameter(123, "sm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(6));
                        __builder4.AddComponentParameter(124, "md", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(4));
                        __builder4.AddAttribute(125, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<MudBlazor.MudCard>(126);
                            __builder5.AddAttribute(127, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<MudBlazor.MudCardContent>(128);
                                __builder6.AddAttribute(129, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.OpenComponent<MudBlazor.MudSkeleton>(130);
                                    __builder7.AddComponentParameter(131, "Width", "100%");
                                    __builder7.AddComponentParameter(132, "Height", "24px");
                                    __builder7.CloseComponent();
                                    __builder7.AddMarkupContent(133, "\r\n                        ");
                                    __builder7.OpenComponent<MudBlazor.MudSkeleton>(134);
                                    __builder7.AddComponentParameter(135, "Width", "70%");
                                    __builder7.AddComponentParameter(136, "Height", "16px");
                                    __builder7.AddComponentParameter(137, "Class", "mt-2");
                                    __builder7.CloseComponent();
                                }));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(138, "\r\n            ");
                        // Third nested card, with a 90% lower bar. At the sm breakpoint it is the
                        // one that wraps onto its own row.
                        __builder4.OpenComponent<MudBlazor.MudItem>(139);
                        __builder4.AddComponentParameter(140, "xs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(12));
                        __builder4.AddComponentParameter(141, "sm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(6));
                        __builder4.AddComponentParameter(142, "md", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(4));
                        __builder4.AddAttribute(143, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<MudBlazor.MudCard>(144);
                            __builder5.AddAttribute(145, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<MudBlazor.MudCardContent>(146);
                                __builder6.AddAttribute(147, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder7) => {
                                    __builder7.OpenComponent<MudBlazor.MudSkeleton>(148);
                                    __builder7.AddComponentParameter(149, "Width", "100%");
                                    __builder7.AddComponentParameter(150, "Height", "24px");
                                    __builder7.CloseComponent();
                                    __builder7.AddMarkupContent(151, "\r\n                        ");
                                    __builder7.OpenComponent<MudBlazor.MudSkeleton>(152);
                                    __builder7.AddComponentParameter(153, "Width", "90%");
                                    __builder7.AddComponentParameter(154, "Height", "16px");
                                    __builder7.AddComponentParameter(155, "Class", "mt-2");
                                    __builder7.CloseComponent();
                                }));
                                __builder6.CloseComponent();
                            }));
                            __builder5.CloseComponent();
                        }));
                        // Closes the third nested MudItem. The next two Closes end the nested grid
                        // and then the full-width section item.
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            // Closes the outer MudGrid, the last frame the method emits.
            __builder.CloseComponent();
        }
    }
}
