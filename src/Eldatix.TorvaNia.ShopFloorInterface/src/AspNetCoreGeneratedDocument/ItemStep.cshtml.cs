/*
 * Writes the AngularJS markup for the step that picks the item to assign: a title, a sort button,
 * a text filter and an item-list component. Both title variants are written, and ng-switch on
 * $ctrl.isSingleLocation keeps only one of them in the browser. The sort button calls the
 * item-list's own controller, which the list publishes under the name itemListCtrl through
 * ref-var. Filtering and selection go through $ctrl.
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
    /// SHA-256 hashes of ItemStep.cshtml and _ViewImports, plus the path the view engine finds the
    /// page by.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"c4dc82fd62787d818c607fe7aef6a15a2bec8842d1c89408cf3eba58682b27c6", @"/Views/Assignments/ItemStep.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/ItemStep.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assignments_ItemStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited; the tags nest correctly only if the writes stay in this order.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (28,1)-(62,33) "ShopFloorInterface.Module/Views/Assignments/ItemStep.cshtml"
// promise-handler receives $ctrl.loadPromise under its error key, and cg-busy watches the same
// promise. The header then branches on $ctrl.isSingleLocation.
WriteLiteral("\r\n<section name=\"assignmentItemList\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"$ctrl.loadPromise\"\r\n         class=\"form-horizontal stretch-vertically\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n\r\n        <div class=\"flex-item\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label fill\"\r\n                     ng-switch=\"$ctrl.isSingleLocation\">\r\n                    <div ng-switch-when=\"true\">\r\n                        <span>");
#nullable restore
#line (38, 30) - (38, 109) "ShopFloorInterface.Module/Views/Assignments/ItemStep.cshtml"
// Title shown in the ng-switch-when="true" branch.
Write(ServerResources.AssignItemToLocation);

#line default
#line hidden
#nullable disable
#nullable restore
#line (38,112)-(51,139) "ShopFloorInterface.Module/Views/Assignments/ItemStep.cshtml"
// The sub-label text {{$ctrl.subLabel}} is interpolated by AngularJS in the browser; the server
// writes the braces unchanged.
WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.subLabel}}</span>\r\n                    </div>                        \r\n                    <div ng-switch-default>\r\n                        <span>");
#nullable restore
#line (43, 30) - (43, 110) "ShopFloorInterface.Module/Views/Assignments/ItemStep.cshtml"
// Title for every other value of isSingleLocation, including false or undefined. This branch has
// no sub-label.
Write(ServerResources.AssignItemToLocations);

#line default
#line hidden
#nullable disable
#nullable restore
#line (43,113)-(55,150) "ShopFloorInterface.Module/Views/Assignments/ItemStep.cshtml"
// The sort button's ng-click targets itemListCtrl, the name the item-list further down exposes
// through ref-var. Its start tag stays open for the title attribute.
WriteLiteral("\r\n                    </div>                        \r\n                </div>\r\n\r\n                <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                        type=\"button\"\r\n                        ng-click=\"itemListCtrl.openSortSelector()\"\r\n                        disable-focus");
#nullable restore
#line (50, 31) - (50, 85) "ShopFloorInterface.Module/Views/Assignments/ItemStep.cshtml"
// One non-literal part, so SortBy is HTML-encoded inside the title attribute.
BeginWriteAttribute("title", "\r\n                        title=\"", 1120, "\"", 1176, 1);
WriteAttributeValue("", 1153, ServerResources.SortBy, 1153, 23, false);
EndWriteAttribute();

#line default
#line hidden
#nullable disable
#nullable restore
#line (50,88)-(62,183) "ShopFloorInterface.Module/Views/Assignments/ItemStep.cshtml"
// Adds the text filter and the item-list. selection-change calls $ctrl.selectItem(item), while
// selected-item and item-list bind to $ctrl.selectedItem and $ctrl.itemList.
WriteLiteral(">\r\n                    <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                </button>\r\n\r\n                <text-filter filter=\"$ctrl.filter\" \r\n                             class=\"text-filter\"\r\n                             on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n            </div>\r\n        </div>\r\n        \r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <item-list ref-var=\"itemListCtrl\"\r\n                           ref-var-read=\"itemList\"\r\n                           class=\"component fill\"\r\n                           selection-change=\"$ctrl.selectItem(item)\"\r\n                           selected-item=\"$ctrl.selectedItem\"\r\n                           item-list=\"$ctrl.itemList\"></item-list>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");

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
