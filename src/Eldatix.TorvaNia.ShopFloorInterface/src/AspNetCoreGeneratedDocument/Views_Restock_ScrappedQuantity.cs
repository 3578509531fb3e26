/*
 * Renders the scrap-quantity page: a header with a localized title and the client value
 * $ctrl.displayListId, a text filter, a ui-grid item list with a scroll control, and a footer with
 * Cancel and Confirm. No tag helpers are involved, so ExecuteAsync is a straight sequence of
 * WriteLiteral calls for fixed markup and Write calls for HTML-encoded ServerResources labels. All
 * data, filtering, validation and saving are resolved by AngularJS against $ctrl in the browser.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"68b6cdc30fdf17b7091ccf723dd6cf5cc5fa9168cb9366fc67738ad940b55136", @"/Views/Restock/ScrappedQuantity.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/ScrappedQuantity.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Restock_ScrappedQuantity : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (8,2)-(36,12) "/Views/Restock/ScrappedQuantity.cshtml"
// The section's promise-handler and cg-busy attributes hand $ctrl promises to client directives;
// the server only copies them.
WriteLiteral(@"
<section name=""scrapQuantity""
         class=""stretch-vertically module-page""
         promise-handler=""{error:$ctrl.loadPromise}""
         cg-busy=""[$ctrl.resourcePromise, $ctrl.loadPromise]"">

    <div class=""flex-panel coldir"">
        <div class=""flex-item fill"">
            <div class=""flex-item-content"">
                <div class=""flex-panel coldir module-page-box"">
                    <div class=""module-page-header"">
                        <span class=""page-label fill"">
                            <span>");
#nullable restore
#line (19,36)-(19,105) "/Views/Restock/ScrappedQuantity.cshtml"
            // The encoded title is followed by the {{$ctrl.displayListId}} binding, which is left
            // untouched for AngularJS to interpolate.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ScrapItemsForOrder);

#line default
#line hidden
#nullable disable
            // Filter changes go to $ctrl.onFilter(filter), and grid resizes reach
            // $ctrl.onGridResized($event). The grid div's id itemsList is the element that
            // shell-grid-scroll targets below.
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.displayListId}}</span>\r\n                        </span>\r\n\r\n                        <text-filter filter=\"$ctrl.filter\" \r\n                                     class=\"text-filter\"\r\n                                     on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n                    </div>\r\n\r\n                    <div class=\"flex-item fill section-separator\">\r\n                        <div class=\"flex-item-content\">\r\n                            <div id=\"itemsList\" \r\n                                 ui-grid=\"$ctrl.gridOptions\"\r\n                                 style=\"height: 100%;\"\r\n                                 grid-resize-watch=\"true\"\r\n                                 grid-resize=\"$ctrl.onGridResized($event)\"></div>\r\n                        </div>\r\n                    </div>\r\n                    <div class=\"flex-item end\">\r\n                        <shell-grid-scroll class=\"compon");
            // grid-element receives the quoted expression 'itemsList', an AngularJS string literal
            // rather than a $ctrl property, so it must match the grid id exactly. This write also
            // completes the class name component begun at the end of the previous literal.
            WriteLiteral(@"ent"" grid-element=""'itemsList'"" />
                    </div>
                </div>
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.close()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line (47,87)-(47,139) "/Views/Restock/ScrappedQuantity.cshtml"
                                                                                           // Cancel is type button and only calls
                                                                                           // $ctrl.close().
                                                                                           Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Confirm stays disabled until $ctrl.isValid is truthy. When clicked, it passes
            // $ctrl.scrappedItemActionList to $ctrl.save as an explicit argument.
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>
                <button class=""btn btn-navigation""
                        data-ng-disabled=""!$ctrl.isValid""
                        data-ng-click=""$ctrl.save($ctrl.scrappedItemActionList)"">
                    <span class=""fa-regular fa-pen-to-square ssicon ssicon-ok""></span> ");
#nullable restore
#line (52,88)-(52,140) "/Views/Restock/ScrappedQuantity.cshtml"
                                                                                           Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            // Closes the footer, the panel and the section opened at the top of the page.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are set by the page activator before ExecuteAsync runs.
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
