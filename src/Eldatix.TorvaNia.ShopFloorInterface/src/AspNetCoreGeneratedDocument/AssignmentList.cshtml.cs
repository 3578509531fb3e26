/*
 * Renders the restock assignment list page as one fixed HTML fragment for an AngularJS component
 * whose controller is reached as $ctrl. ExecuteAsync writes the markup in a single pass, with
 * localized labels from Resources.ServerResources placed between literal pieces. The server
 * inserts only those labels. The device name, the grid rows, filtering, sorting and both footer
 * actions are all bound on the client to $ctrl members. The markup contains a header with a text
 * filter and a sort button, a selectable ui-grid with its scroll control, and a footer with Cancel
 * and Restock buttons.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(1,48) "/Views/Restock/AssignmentList.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,2)-(2,40) "/Views/Restock/AssignmentList.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,2)-(3,55) "/Views/Restock/AssignmentList.cshtml"
using static Eldatix.TorvaNia.Core.Runtime.AppConfig;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,2)-(4,54) "/Views/Restock/AssignmentList.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Utility;

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,2)-(5,49) "/Views/Restock/AssignmentList.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (6,2)-(6,35) "/Views/Restock/AssignmentList.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line (7,2)-(7,51) "/Views/Restock/AssignmentList.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Web.UI.ModelExpressionAccessor;

#line default
#line hidden
#nullable disable
    // Pairs a SHA-256 hash with each view path this class depends on, including the shared
    // imports, and names the view identifier that the Razor hosting runtime resolves this class
    // by.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"15c13c0fca342c072dfd75fdf4dab557d41c3430648a0aa9d24d16246160e8cf", @"/Views/Restock/AssignmentList.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/AssignmentList.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Restock_AssignmentList : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Runs synchronously despite the async signature, since nothing is awaited, which is why
        /// warning 1998 is switched off around it. Each WriteLiteral piece stops in the middle of
        /// an element or attribute, so the calls only form valid HTML when they run in exactly this
        /// order.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Both promise-handler and cg-busy watch $ctrl.resourcePromise: the busy overlay shows
            // while it is pending, and the error handler reacts if it is rejected.
            WriteLiteral("\r\n<section name=\"restockAssignmentList\"\r\n         promise-handler=\"{error:$ctrl.resourcePromise}\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"flex-panel coldir module-page-box\">\r\n                    <div class=\"flex-item\">\r\n                        <div class=\"module-page-header\">\r\n                            <div class=\"page-label fill\">\r\n                                <span>");
#nullable restore
#line (17,39)-(17,79) "/Views/Restock/AssignmentList.cshtml"
// Write HTML-encodes the resource string, so a translation containing < or & shows as text rather
// than being read as markup.
Write(Resources.ServerResources.AssignedItemsOn);

#line default
#line hidden
#nullable disable
            // The {{$ctrl.deviceInfo.name}} binding passes through the server untouched and is
            // filled in by Angular on the client.
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.deviceInfo.name}}</span>\r\n                                <div class=\"description\">");
#nullable restore
#line (18,60)-(18,105) "/Views/Restock/AssignmentList.cshtml"
Write(Resources.ServerResources.SelectItemToRestock);

#line default
#line hidden
#nullable disable
            // The filter element receives its model through data-filter, which Angular normalizes
            // to filter. Its on-filter-changed callback hands the new text to $ctrl.onFilter. The
            // piece ends inside the sort button's title attribute, so the next Write supplies the
            // tooltip.
            WriteLiteral("</div>\r\n                            </div>\r\n\r\n                            <text-filter data-filter=\"$ctrl.filter\" \r\n                                         class=\"text-filter\"\r\n                                         on-filter-changed=\"$ctrl.onFilter(filter)\">\r\n                                    <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                                            type=\"button\"\r\n                                            ng-click=\"$ctrl.openSortSelector()\"\r\n                                            disable-focus\r\n                                            title=\"");
#nullable restore
#line (27,53)-(27,88) "/Views/Restock/AssignmentList.cshtml"
// Because the value lands inside a double-quoted attribute, HTML encoding of quotes keeps a
// translation containing " from closing the title early.
Write(Resources.ServerResources.SortBy);

#line default
#line hidden
#nullable disable
            // The grid's id imageList has to stay equal to the quoted grid-element value
            // 'imageList' given to shell-grid-scroll, because that string is the only link between
            // the two. Renaming one alone detaches the scroll control. Grid resize events are
            // passed to $ctrl.onGridResized.
            WriteLiteral("\">\r\n                                        <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                                    </button>\r\n                            </text-filter>\r\n                        </div>\r\n                    </div>\r\n\r\n                    <div class=\"flex-item fill section-separator\">\r\n                        <div class=\"flex-item-content\">\r\n                            <div id=\"imageList\"\r\n                                 ui-grid=\"$ctrl.gridOptions\" \r\n                                 style=\"height: 100%\"\r\n                                 ui-grid-selection\r\n                                 grid-resize-watch=\"true\"\r\n                                 grid-resize=\"$ctrl.onGridResized($event)\">\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n                    <div class=\"flex-item end\">\r\n                        <shell-grid-scroll class=\"component\" grid-element=\"'imageList'\" />\r\n    ");
            // Carries on from the previous literal, which broke off inside whitespace. The Cancel
            // button calls $ctrl.cancel().
            WriteLiteral("                </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
#nullable restore
#line (56,55)-(56,83) "/Views/Restock/AssignmentList.cshtml"
// The label follows the icon span inside the Cancel button.
Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // The empty fill item pushes Restock to the far side of the toolbar. The button has no
            // ng-disabled, so whether $ctrl.restockToAssignment() goes ahead is decided entirely
            // in the controller.
            WriteLiteral("\r\n                </button>\r\n                <div class=\"flex-item fill\"></div>\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.restockToAssignment()\">\r\n                    <span class=\"fa-solid fa-chevron-right ssicon ssicon-restock\"></span> ");
#nullable restore
#line (63,70)-(63,100) "/Views/Restock/AssignmentList.cshtml"
Write(Resources.ServerResources.Restock);

#line default
#line hidden
#nullable disable
            // Closes the button, toolbar, footer, outer panel and section opened in the earlier
            // pieces.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>\r\n");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Each RazorInject property is assigned by the MVC runtime from dependency injection
        /// before ExecuteAsync runs, and the private setters keep page code from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
