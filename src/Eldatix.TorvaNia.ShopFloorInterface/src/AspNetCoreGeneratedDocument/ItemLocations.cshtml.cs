/*
 * Renders the page for choosing return locations as HTML. Literal markup carrying AngularJS
 * bindings is written in document order, with localized labels from the resource classes inserted
 * between the literal chunks. The server supplies only the markup and the translated text. The
 * current location, the quantities, the grid rows and whether Confirm is enabled are all bound in
 * the browser to the $ctrl controller. The injected helper properties are set by the MVC view
 * activator, and ExecuteAsync writes the whole page in one synchronous pass.
 */
namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "..\..\Views\_ViewImports.cshtml"
using System.Text.Encodings.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "..\..\Views\_ViewImports.cshtml"
using System.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "..\..\Views\_ViewImports.cshtml"
using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "..\..\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "..\..\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Logic;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "..\..\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "..\..\Views\_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Module;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Pairs the view path and the shared imports path with a SHA-256 checksum of each file's
    /// content. The Identifier metadata maps /Views/Return/ItemLocations.cshtml to this class,
    /// which is how a view lookup for that path finds it. Under hot reload,
    /// CreateNewOnMetadataUpdate makes the runtime create a replacement type instead of patching
    /// this one.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"fac15a2538879256d8fb16cb891d535f7ce3fd5b4bfb331e7ca4e9562377ccba", @"/Views/Return/ItemLocations.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Return/ItemLocations.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Return_ItemLocations : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, so it runs synchronously and returns a completed task; this is why
        /// the async-without-await warning is suppressed around it. The model is typed dynamic and
        /// is never read here, because all page data comes from the client-side controller.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // cg-busy is given both the resource and the load promise as an array, so the busy
            // overlay covers the section while either one is pending.
            WriteLiteral("\r\n<section name=\"returnItemLocations\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"[$ctrl.resourcePromise, $ctrl.loadPromise]\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label fill\">\r\n                    <span>");
            // Unlike WriteLiteral, Write HTML-encodes the resource text, so a translation
            // containing < or & shows as text rather than markup.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectLocationsForReturn);
            WriteLiteral("</span>\r\n                </div>\r\n\r\n                <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.openSortSelector()\"\r\n                        disable-focus");
            // The numbers are character offsets into the view source. The prefix starts at 769 and
            // is 34 characters long (a space, CRLF, 24 spaces and title="), so the value starts at
            // 803. Adding the value length 23 gives 826, the offset of the closing quote, and the
            // final 1 says one value piece follows.
            BeginWriteAttribute("title", " \r\n                        title=\"", 769, "\"", 826, 1);
            // The trailing false marks the value as non-literal, so the localized SortBy text is
            // HTML-encoded inside the attribute.
            WriteAttributeValue("", 803, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 803, 23, false);
            EndWriteAttribute();
            // Filter edits call $ctrl.onFilter with the new filter, and the header thumbnail shows
            // $ctrl.currentLocation.
            WriteLiteral(">\r\n                    <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                </button>\r\n\r\n                <text-filter filter=\"$ctrl.filter\" \r\n                             class=\"text-filter\"\r\n                             on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n            </div>\r\n\r\n            <div class=\"flex-panel vcenter autosize section-separator\">\r\n                <item-with-thumbnail item=\"$ctrl.currentLocation\"\r\n                                     class=\"component fill\"></item-with-thumbnail>\r\n                <div class=\"flex-item fill\"></div>\r\n                <div class=\"table table-inline text-nowrap\">\r\n                    <div class=\"table-row\">\r\n                        <div class=\"table-sm-cell table-cell-header\">\r\n                            <span data-for=\"rule\" class=\"text-label\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Condition);
            // A verbatim string, so each doubled quote becomes a single quote in the output.
            // ng-bind-html inserts the rule name as HTML after the spaceIfEmpty filter has been
            // applied.
            WriteLiteral(@":</span>
                        </div>
                        <div class=""table-sm-cell"">
                            <span id=""rule"" ng-bind-html=""$ctrl.currentLocation.locationRule.name | spaceIfEmpty""></span>
                        </div>
                    </div>

                    <div class=""table-row"">
                        <div class=""table-sm-cell table-cell-header"">
                            <span data-for=""quantity"" class=""text-label"">");
            // QtyToReturn comes from GlobalResources, while the other labels on this page come
            // from ServerResources.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.QtyToReturn);
            // The {{ }} interpolation is written out unchanged for AngularJS to evaluate in the
            // browser, so the server never sees the quantity.
            WriteLiteral(@":</span>
                        </div>
                        <div class=""table-sm-cell"">
                            <span id=""quantity"">{{ $ctrl.currentLocation.quantity }}</span>
                        </div>
                    </div>

                    <div class=""table-row"">
                        <div class=""table-sm-cell table-cell-header"">
                            <span data-for=""qtyPlaced"" class=""text-label"">");
            // The value shown beside this label is $ctrl.quantityPlaced, which is a controller
            // value and not a field of the current location.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.QtyPlaced);
            // ui-grid renders $ctrl.gridOptions into the element with id locationList.
            // shell-grid-scroll finds that grid through the string literal 'locationList', so the
            // id and the literal must change together. The literal ends with the opening < of the
            // Cancel button.
            WriteLiteral(@":</span>
                        </div>
                        <div class=""table-sm-cell"">
                            <span id=""qtyPlaced"">{{ $ctrl.quantityPlaced }}</span>
                        </div>
                    </div>                                        
                </div>
            </div>

            <div class=""flex-item fill section-separator"">
                <div class=""flex-item-content"">
                    <div id=""locationList"" 
                         ui-grid=""$ctrl.gridOptions""
                         style=""height: 100%;""
                         grid-resize-watch=""true""
                         grid-resize=""$ctrl.onGridResized($event)""></div>
                </div>
            </div>
            <div class=""flex-item end section-separator"">
                <shell-grid-scroll class=""component"" grid-element=""'locationList'"" />
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <");
            // Continues the tag opened by the trailing < of the previous write, so the two writes
            // must stay adjacent and in this order.
            WriteLiteral("button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.onCancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span>\r\n                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);
            // Confirm stays disabled while $ctrl.isValid is falsy, so $ctrl.confirm cannot fire
            // until the controller reports a valid state.
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""!$ctrl.isValid""
                        ng-click=""$ctrl.confirm()"">
                    <span class=""fa-solid fa-comment ssicon ssicon-return""></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);
            // Closes the footer, panel and section elements opened by the earlier literals; markup
            // added above must keep this nesting balanced.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the MVC view activator through property injection. The private setter blocks
        /// other code from replacing it, and default! only silences the nullable warning, so the
        /// value is null until activation.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        /// <summary>
        /// Injected the same way as ModelExpressionProvider.
        /// </summary>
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
        /// <summary>
        /// Typed to dynamic to match the page's model type.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
