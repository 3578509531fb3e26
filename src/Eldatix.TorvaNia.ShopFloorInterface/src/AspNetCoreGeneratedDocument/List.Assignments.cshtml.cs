/*
 * Writes the AngularJS markup for the list of items assigned on a device. The page has a title
 * followed by the device name, a sort button, a text filter, a ui-grid with a scroll control, and
 * a footer with Cancel and Assign item. ExecuteAsync writes literal HTML and localized resource
 * text in a fixed order. Several bindings use the data-ng- form, which AngularJS treats the same
 * as ng-. The grid's id imageList is also passed to shell-grid-scroll, so the two must be changed
 * together.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line default
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Eldatix.TorvaNia.ShopFloorInterface;
    using Eldatix.TorvaNia.ShopFloorInterface.Module;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

    /// <summary>
    /// SHA-256 hashes of List.cshtml and _ViewImports, plus the path the view engine finds the page
    /// by.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"cde364d0e19ced3c822c1c46199f99d5cb778bb25b5a9bd880402efcc0435c00", @"/Views/Assignments/List.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/List.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assignments_List : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited, so the page is fully written by the time the returned task is
        /// observed.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (28,1)-(70,33) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// promise-handler receives $ctrl.resourcePromise under error, and cg-busy watches the same
// promise.
WriteLiteral("\r\n<section name=\"assignmentList\"\r\n         promise-handler=\"{error:$ctrl.resourcePromise}\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"flex-panel coldir module-page-box\">\r\n                    <div class=\"flex-item\">\r\n                        <div class=\"module-page-header\">\r\n                            <div class=\"page-label fill\">\r\n                                <span>");
#nullable restore
#line (40, 36) - (40, 102) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// The device name is not written here. The sub-label that follows is filled in the browser by
// data-ng-bind from $ctrl.deviceInfo.name.
Write(ServerResources.AssignedItemsOn);

#line default
#line hidden
#nullable disable
#nullable restore
#line (40,105)-(62,170) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// Opens the sort button, which calls $ctrl.openSortSelector(). The start tag stays open for the
// title attribute.
WriteLiteral("</span><span class=\"sub-label\" data-ng-bind=\"$ctrl.deviceInfo.name\"></span>\r\n                            </div>\r\n\r\n                            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                                    type=\"button\"\r\n                                    ng-click=\"$ctrl.openSortSelector()\"\r\n                                    disable-focus");
#nullable restore
#line (60, 57) - (60, 111) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// The prefix is a single space, so the title stays on the button's line. It holds one HTML-encoded
// part, as the count 1 states.
BeginWriteAttribute("title", " title=\"", 1033, "\"", 1064, 1);
WriteAttributeValue("", 1041, ServerResources.SortBy, 1041, 23, false);
EndWriteAttribute();

#line default
#line hidden
#nullable disable
#nullable restore
#line (60,114)-(90,112) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// Closes the sort button and adds the text filter, then the grid with id imageList. The scroll
// control below refers to the grid by that id.
WriteLiteral(">\r\n                                <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                            </button>\r\n\r\n                            <text-filter filter=\"$ctrl.filter\" \r\n                                        class=\"text-filter\"\r\n                                        data-on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n                        </div>\r\n                    </div>\r\n\r\n                    <div class=\"flex-item fill section-separator\">\r\n                        <div class=\"flex-item-content\">\r\n                            <div id=\"imageList\"\r\n                                 ui-grid=\"$ctrl.gridOptions\"\r\n                                 style=\"height: 100%\"\r\n                                 grid-resize-watch=\"true\"\r\n                                 grid-resize=\"$ctrl.onGridResized($event)\">\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n                    <div class=\"flex-item end\">\r\n");
#nullable restore
#line (91, 25) - (94, 23) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// 'imageList' is quoted, so it reaches grid-element as a string that matches the grid's id. The
// footer's Cancel button follows and calls $ctrl.cancel().
WriteLiteral("                        <shell-grid-scroll class=\"component\" grid-element=\"'imageList'\" />\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
#nullable restore
#line (100, 89) - (100, 163) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
Write(ServerResources.Cancel);

#line default
#line hidden
#nullable disable
#nullable restore
#line (100,166)-(107,58) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// A fill spacer separates Cancel from Assign item, which calls $ctrl.editAssignment().
WriteLiteral("\r\n                </button>\r\n                <div class=\"flex-item fill\"></div>\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.editAssignment()\">\r\n                    <span class=\"fa-solid fa-plus ssicon ssicon-add_item\"></span> ");
#nullable restore
#line (109, 86) - (109, 151) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// Same AssignItem resource that titles both fill pages.
Write(ServerResources.AssignItem);

#line default
#line hidden
#nullable disable
#nullable restore
#line (109,154)-(116,33) "ShopFloorInterface.Module/Views/Assignments/List.cshtml"
// Closes the footer, the panel and the section.
WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");

#line default
#line hidden
#nullable disable
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set through dependency injection before ExecuteAsync runs.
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
