/*
 * Renders the HTML for a confirm-quantities page. The page has a header with a sort button, a
 * ui-grid bound to $ctrl.gridOptions, and a footer with cancel, assign, edit-assignment and
 * confirm buttons. The only values supplied on the server are resource strings written into labels
 * and into the sort button's title. Every ng- attribute, $ctrl expression and click handler is
 * sent as plain text and evaluated later in the browser by the AngularJS controller known as
 * $ctrl. Output alternates literal writes with encoded value writes in a fixed order, so the
 * markup reads top to bottom as it is emitted.
 */
namespace AspNetCoreGeneratedDocument
{
    using Microsoft.AspNetCore.Razor;
    using global::System;
    using System.Threading.Tasks;
    using global::System.Linq;
    using global::System.Collections.Generic;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.RazorPages;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    using global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    #line default
    #line hidden
    #nullable disable
    // The checksum attributes record SHA-256 hashes of the view source and of the shared imports
    // file. The identifier attribute ties this class to the view path that MVC resolves when that
    // view is requested.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"b59ba82c4375593428b63352e680fc0a8ea901c2b798570f6bf31a4bb205f374", @"/Views/Return/ConfirmQuantity.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Return/ConfirmQuantity.cshtml")]
    #nullable restore
    internal sealed class Views_Return_ConfirmQuantity : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #nullable restore
        /// <summary>
        /// The injected properties are assigned by MVC view activation after construction. The
        /// default! initializer only silences nullability warnings, so these properties are null
        /// until activation and must not be read from a constructor.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
        #pragma warning disable 1998
        /// <summary>
        /// Runs synchronously despite being async, which is why warning 1998 is suppressed. Nothing
        /// is awaited, so the returned task is already complete. The dynamic model is never read.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
// cg-busy and promise-handler are both given $ctrl.resourcePromise, so the controller must expose
// that promise under this exact name.
WriteLiteral(@"
<section name=""confirmQuantity""
         class=""stretch-vertically module-page""
         promise-handler=""{error:$ctrl.resourcePromise}""
         cg-busy=""$ctrl.resourcePromise"">

    <div class=""flex-panel coldir"">
        <div class=""flex-item fill module-page-box"">
            <div class=""flex-item-content"">
                <div class=""flex-panel coldir module-page-box"">
                    <div class=""module-page-header"">
                        <div class=""page-label fill"">
                            <span>");
            // Write HTML-encodes the resource string, so characters such as < or & in a
            // translation appear as text rather than as markup.
            Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ConfirmAvailableQuantities
#line default
#line hidden
#nullable disable
            );
WriteLiteral(@"</span>
                        </div>

                        <button class=""btn btn-flat btn-icon-small mr-3""
                                type=""button""
                                ng-click=""$ctrl.openSortSelector()""
                                disable-focus");
            // Emits the title attribute in pieces. The prefix carries the whitespace and title=",
            // the final argument 1 announces one value part, and EndWriteAttribute writes the
            // closing quote.
            BeginWriteAttribute("title", " \r\n                                title=\"", 919, "\"", 984, 1);
#nullable restore
// The false flag marks the value as non-literal, so the SortBy text is HTML-encoded into the
// attribute.
WriteAttributeValue("", 961, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 961, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The grid takes its whole configuration from $ctrl.gridOptions. grid-resize passes
            // the resize event to $ctrl.onGridResized.
            WriteLiteral(@">
                            <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                        </button>
                    </div>

                    <div class=""flex-item fill"">
                        <div class=""flex-item-content"">
                            <div ui-grid=""$ctrl.gridOptions""
                                 style=""height: 100%;""
                                 ui-grid-selection
                                 grid-resize-watch=""true""
                                 grid-resize=""$ctrl.onGridResized($event)""></div>
                        </div>
                    </div>
                </div>
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></sp");
            // Completes the </span> tag begun in the previous literal. Both writes go to the same
            // output in order, so the split does not show in the HTML.
            WriteLiteral("an> ");
            Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel
#line default
#line hidden
#nullable disable
            );
// Assign Item is rendered only when $ctrl.canAssignItems is truthy, because ng-if removes it
// otherwise. It stays disabled until $ctrl.isNewAssignmentAllowed is true.
WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-if=""$ctrl.canAssignItems""
                        data-ng-click=""$ctrl.createAssignment()""
                        data-ng-disabled=""!$ctrl.isNewAssignmentAllowed"">
                    <span class=""fa-solid fa-plus ssicon ssicon-add_item""></span> ");
            Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.AssignItem
#line default
#line hidden
#nullable disable
            );
// Edit Assignment needs both a selected grid row and a location already assigned to that row; if
// either flag is false, the button is disabled.
WriteLiteral(@"
                </button>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-if=""$ctrl.canAssignItems""
                        data-ng-click=""$ctrl.editAssignment()""
                        data-ng-disabled=""!$ctrl.isItemSelected || !$ctrl.hasSelectedItemLocationAssigned"">
                    <span class=""fa-solid fa-file-import ssicon ssicon-item_assignments""></span> ");
            Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.EditAssignment
#line default
#line hidden
#nullable disable
            );
// Confirm calls $ctrl.return() and is gated only by $ctrl.canConfirm. Unlike the assignment
// buttons, it has no ng-if, so it is always present.
WriteLiteral(@"
                </button>

                <button class=""btn btn-navigation""
                        data-ng-disabled=""!$ctrl.canConfirm""
                        data-ng-click=""$ctrl.return()"">
                    <span class=""fa-solid fa-comment ssicon ssicon-return""></span> ");
            Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm
#line default
#line hidden
#nullable disable
            );
// Closes the footer, the panels and the section opened at the top; the tags written across all the
// literals must stay balanced.
WriteLiteral(@"
                </button>

            </div>
        </div>
    </div>

</section>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
