/*
 * Writes the AngularJS markup for filling items into open storage. The page has a title with a
 * sort button and a text filter, a selectable ui-grid, and a footer with Cancel, Open doors, Mark
 * as assigned and Finish buttons. ExecuteAsync writes literal HTML and localized ServerResources
 * text in a fixed order, and each fragment continues the tag the previous one left open. Sorting,
 * filtering, grid resizing and every button action are bound to the client-side controller $ctrl.
 * Whether the optional buttons appear is decided in the browser through ng-if.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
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
    /// SHA-256 hashes tie the page to FillItemOpenStorage.cshtml and to _ViewImports, whose hash is
    /// the same in every page here. Identifier is the path the view engine looks the page up by.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"bf7a7b233029d64662215fab848c380c0acf04752da8482dc62dfbfdfb284a4c", @"/Views/Assignments/FillItemOpenStorage.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/FillItemOpenStorage.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assignments_FillItemOpenStorage : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited, so the page is written synchronously. Reordering the writes below
        /// would misnest the tags.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (28,1)-(63,33) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
// Here cg-busy takes $ctrl.resourcePromise directly, rather than inside an array as on the
// fill-location page.
WriteLiteral("\r\n<section name=\"assignmentFillOpenStorage\"\r\n         class=\"stretch-vertically module-page\"\r\n         cg-busy=\"$ctrl.resourcePromise\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\" >\r\n                <span>");
#nullable restore
#line (34, 22) - (34, 90) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
// HTML-encoded title text, placed inside the span opened just before it.
Write(ServerResources.AssignItem);

#line default
#line hidden
#nullable disable
#nullable restore
#line (34,93)-(65,398) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
// Opens the sort button, whose click calls $ctrl.openSortSelector(). Its start tag stays open so
// the title attribute can be added.
WriteLiteral("</span>\r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
// The title has one part, matching the count 1. The part is not literal, so the SortBy text is
// HTML-encoded into the attribute value.
BeginWriteAttribute("title", "\r\n                    title=\"", 577, "\"", 629, 1);
WriteAttributeValue("", 606, ServerResources.SortBy, 606, 23, false);
EndWriteAttribute();
// Finishes the sort button and adds a text-filter bound to $ctrl.filter that reports changes
// through $ctrl.onFilter(filter). It then places the grid, whose grid-resize passes $event to
// $ctrl.onGridResized. The literal ends partway through the Cancel button's attributes.
WriteLiteral("\r\n                    disable-focus>\r\n                <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n            </button>\r\n\r\n            <text-filter filter=\"$ctrl.filter\" \r\n                         class=\"text-filter\"\r\n                         on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>                   \r\n        </div>\r\n\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div \r\n                    ui-grid=\"$ctrl.gridOptions\"\r\n                    style=\"height: 100%;\"\r\n                    ui-grid-selection\r\n                    grid-resize-watch=\"true\"\r\n                    grid-resize=\"$ctrl.onGridResized($event)\"></div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item\">\r\n            <div class=\"footer-toolbar bottom\">\r\n                <div class=\"flex-panel autosize\">\r\n                    <button class=\"btn btn-default btn-touch btn-info\"\r\n                            type=\"button\"\r\n      ");
#nullable restore
#line (66, 33) - (66, 100) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
// Completes the Cancel button's click binding and icon; its label follows in the next write.
WriteLiteral("                      ng-click=\"$ctrl.cancel()\">\r\n                        <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");

#line default
#line hidden
#nullable disable
#nullable restore
#line (67,97) - (67,166) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
Write(ServerResources.Cancel);

#line default
#line hidden
#nullable disable
#nullable restore
#line (67,169)-(76,153) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
// Open doors stays in the DOM only while $ctrl.canOpenDoor is truthy, and a click calls
// $ctrl.openDoors().
WriteLiteral("\r\n                    </button>\r\n\r\n                    <button class=\"btn btn-default btn-touch btn-info\"\r\n                            type=\"button\"\r\n                            ng-if=\"$ctrl.canOpenDoor\"\r\n                            ng-click=\"$ctrl.openDoors()\">\r\n                        <span class=\"fa-solid fa-unlock ssicon ssicon-open-door\"></span> ");
#nullable restore
#line (78, 89) - (78, 158) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
Write(ServerResources.OpenDoors);

#line default
#line hidden
#nullable disable
#nullable restore
#line (78,161)-(85,158) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
// This button is present only while $ctrl.canDisplayProcessedButton is truthy. It calls
// $ctrl.setAsProcessed() and is labelled with the MarkAsAssigned text.
WriteLiteral("\r\n                    </button>\r\n\r\n                    <button type=\"button\"\r\n                            ng-if=\"$ctrl.canDisplayProcessedButton\"\r\n                            ng-click=\"$ctrl.setAsProcessed()\"\r\n                            class=\"btn btn-default btn-touch btn-info\">\r\n                        <span class=\"fa-solid fa-reply-all ssicon ssicon-select_all\"></span> ");
#nullable restore
#line (87, 97) - (87, 170) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
Write(ServerResources.MarkAsAssigned);

#line default
#line hidden
#nullable disable
#nullable restore
#line (87,173)-(102,120) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
// Closes the left button group. A fill spacer pushes Finish to the far right; Finish has no ng-if,
// so it is always shown, and it calls $ctrl.save().
WriteLiteral("\r\n                    </button>\r\n                </div>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <div class=\"flex-item\">\r\n                    <button class=\"btn btn-default btn-touch btn-primary\"\r\n                            type=\"button\"\r\n                            ng-click=\"$ctrl.save()\">\r\n                        <span class=\"fa-solid fa-arrow-right ssicon ssicon-save\"></span> ");
#nullable restore
#line (97, 95) - (97, 162) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
Write(ServerResources.Finish);

#line default
#line hidden
#nullable disable
#nullable restore
#line (97,165)-(113,23) "ShopFloorInterface.Module/Views/Assignments/FillItemOpenStorage.cshtml"
// Closes the footer, the panel and the section.
WriteLiteral("\r\n                    </button>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n</section>");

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
