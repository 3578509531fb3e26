/*
 * Renders the restock quantity-confirmation page as static markup for an AngularJS component. The
 * page has a header with a localized title and a sort button, a ui-grid bound to $ctrl.gridOptions
 * with a scroll helper, and a footer with cancel, assign, edit-assignment and confirm buttons. The
 * server only inserts localized labels from ServerResources. Selection, sorting, the busy overlay
 * and every button action are resolved in the browser through the $ctrl expressions written into
 * the attributes.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources;
    using System.Text.Encodings.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Text.Json;
using Microsoft.Extensions.Options;
    /// <summary>
    /// SHA-256 hashes of the view source and the shared imports file let the runtime tell whether
    /// this class still matches those two files.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"1aecefed7d95205353c3489e49b8782a44d65d6254745ccba97652329cefc732", @"/Views/Restock/ConfirmQuantity.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/ConfirmQuantity.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Restock_ConfirmQuantity : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Warning 1998 is silenced because nothing here awaits. The method appends each piece to
        /// the page output synchronously, so the calls must stay in document order or the markup
        /// comes out scrambled.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The busy overlay and the error handler both watch the same $ctrl.resourcePromise, so
            // one pending request both blocks the page and reports its failure.
            WriteLiteral(@"
<section name=""confirmQuantity""
         class=""stretch-vertically module-page""
         promise-handler=""{error:$ctrl.resourcePromise}""
         cg-busy=""$ctrl.resourcePromise"">

    <div class=""flex-panel coldir"">
        <div class=""flex-item fill"">
            <div class=""flex-item-content"">
                <div class=""flex-panel coldir module-page-box"">
                    <div class=""module-page-header"">
                        <div class=""page-label fill"">
                            <span>");
            // Write HTML-encodes the resource text, so characters such as < or & in a translation
            // appear as text rather than markup.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ConfirmAvailableQuantities);
            WriteLiteral("</span>\r\n                        </div>\r\n\r\n                        <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                                type=\"button\"\r\n                                ng-click=\"$ctrl.openSortSelector()\"\r\n                                disable-focus");
            // The arguments are the attribute name, the text written before the value (line break,
            // indent and title="), its offset, the closing quote and its offset, and a count of
            // one value piece. The offsets point into the view source. Nothing reaches the output
            // as an attribute until EndWriteAttribute closes it.
            BeginWriteAttribute("title", " \r\n                                title=\"", 903, "\"", 968, 1);
WriteAttributeValue("", 945, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 945, 23, false);
            EndWriteAttribute();
            // The grid's id "imageList" must match the quoted string passed to shell-grid-scroll's
            // grid-element below; renaming only one of them disconnects the scroll helper from the
            // grid.
            WriteLiteral(@">
                            <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                        </button>
                    </div>

                    <div class=""flex-item fill section-separator"">
                        <div class=""flex-item-content"">
                            <div id=""imageList""
                                 ui-grid=""$ctrl.gridOptions""
                                 style=""height: 100%""
                                 ui-grid-selection
                                 grid-resize-watch=""true""
                                 grid-resize=""$ctrl.onGridResized($event)"">
                            </div>
                        </div>
                    </div>
                    <div class=""flex-item end"">
                        <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
                    </div>
                </div>
            </div>
        </div>

        <div class=""footer"">
        ");
            // This write continues the markup straight from the previous one; the break falls
            // inside whitespace and changes nothing in the output.
            WriteLiteral("    <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.onCancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);
            // Both assignment buttons are removed from the DOM when $ctrl.canAssignItems is falsy.
            // Assign needs only a selected row, while Edit also needs
            // hasSelectedItemLocationAssigned. For example, a selected item without an assigned
            // location enables Assign but leaves Edit disabled.
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>

                    <button class=""btn btn-navigation""
                            type=""button""
                            ng-if=""$ctrl.canAssignItems""
                            ng-click=""$ctrl.onCreateAssignment()""
                            ng-disabled=""!$ctrl.isItemSelected"">
                        <span class=""fa-solid fa-plus ssicon ssicon-add_item""></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.AssignItem);
            WriteLiteral(@"
                    </button>

                    <button class=""btn btn-navigation""
                            type=""button""
                            ng-if=""$ctrl.canAssignItems""
                            ng-click=""$ctrl.onEditAssignment()""
                            ng-disabled=""!$ctrl.isItemSelected || !$ctrl.hasSelectedItemLocationAssigned"">
                        <span class=""fa-solid fa-file-import ssicon ssicon-item_assignments""></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.EditAssignment);
            WriteLiteral(@"
                    </button>

                    <button class=""btn btn-navigation""
                            ng-disabled=""!$ctrl.canConfirm""
                            ng-click=""$ctrl.onRestock()"">
                        <span class=""fa-solid fa-chevron-right ssicon ssicon-restock""></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);
            WriteLiteral("\r\n                    </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked with RazorInject are filled in from dependency injection when the page
        /// is activated, before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
