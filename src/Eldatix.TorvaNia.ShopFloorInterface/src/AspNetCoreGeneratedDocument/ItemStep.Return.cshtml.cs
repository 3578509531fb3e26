/*
 * Renders the item-selection step of the return wizard as HTML, mixing literal AngularJS markup
 * with HTML-encoded localized labels. The root element exposes $ctrl.wizardContext.itemFilter
 * under the name filter, and the cost-allocation breadcrumb and filter list later read
 * filter.costAllocationLevel and filter.costAllocationValue from it. Items are picked in a ui-grid
 * with expandable rows and row selection. Footer buttons switch between the user's own items and
 * all items and, in cart mode, finish the cart. ExecuteAsync writes everything in one synchronous
 * pass.
 */
namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Linq;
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
    /// Pairs the view path and the shared imports path with a SHA-256 checksum of each file. The
    /// Identifier metadata maps /Views/Return/ItemStep.cshtml to this class, and
    /// CreateNewOnMetadataUpdate has hot reload create a replacement type instead of patching this
    /// one.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"22c08edb52908d714a29d0b4543ce9f9b503bd7fb658f16c81f4fa47921d8384", @"/Views/Return/ItemStep.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Return/ItemStep.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Return_ItemStep : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await, so it completes synchronously. The dynamic model is never read,
        /// because every value in the page is bound on the client.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // template-var and template-var-as publish the wizard context's item filter as filter,
            // the name used by every filter.* expression below; renaming either side breaks those
            // bindings.
            WriteLiteral("\r\n<div class=\"flex-panel coldir module-page-box\"\r\n     promise-handler=\"{error:$ctrl.loadPromise}\"\r\n     cg-busy=\"$ctrl.loadPromise\"\r\n     template-var=\"$ctrl.wizardContext.itemFilter\" \r\n     template-var-as=\"filter\">\r\n\r\n    <div class=\"flex-item\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SelectItemAndCostAllocation);
            // The toggle gets the active class while
            // $ctrl.wizardContext.isCostAllocationFilterVisible is true.
            WriteLiteral("</span>\r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-class=\"{ \'active\': $ctrl.wizardContext.isCostAllocationFilterVisible }\"\r\n                    disable-focus");
            // Offsets into the view source: the prefix starts at 725 and is 29 characters long
            // (CRLF, 20 spaces and title="), so the value starts at 754. Adding its length 38 ends
            // at 792, the offset of the closing quote.
            BeginWriteAttribute("title", "\r\n                    title=\"", 725, "\"", 792, 1);
            // The trailing false makes the CostAllocationsFilter text HTML-encoded within the
            // attribute.
            WriteAttributeValue("", 754, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CostAllocationsFilter, 754, 38, false);
            EndWriteAttribute();
            WriteLiteral("\r\n                    ng-click=\"$ctrl.onToggleCostAllocationFilter()\">\r\n                <span class=\"fa-solid fa-filter ssicon ssicon-hierarchy_icon\"></span>\r\n            </button>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            // Same offset arithmetic as the filter button: 1129 plus the 29-character prefix gives
            // 1158, and 1158 plus 23 gives 1181.
            BeginWriteAttribute("title", "\r\n                    title=\"", 1129, "\"", 1181, 1);
            WriteAttributeValue("", 1158, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 1158, 23, false);
            EndWriteAttribute();
            // The breadcrumb block exists only when filter.costAllocationLevel is not null.
            // Because ng-if removes the block from the DOM rather than hiding it, child scopes are
            // rebuilt each time it reappears.
            WriteLiteral("\r\n                    disable-focus>\r\n                <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n            </button>\r\n\r\n            <text-filter filter=\"$ctrl.filter\" \r\n                         class=\"text-filter\"\r\n                         on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n        </div>\r\n\r\n        <div class=\"ng-animate-allowed collapse-out expand-in overflow-hidden\" \r\n             ng-if=\"filter.costAllocationLevel != null\">\r\n            <div class=\"flex-panel autosize text-nowrap content-padding-down min-h-0\">\r\n                <div class=\"pr-2 text-muted\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CostAllocation);
            // The All crumb passes null to $ctrl.onSelectCostAllocation.
            WriteLiteral(":</div>\r\n                <div class=\"flex-item fill overflow-hidden\">\r\n                    <breadcrumb>\r\n                        <breadcrumb-item ng-click=\"$ctrl.onSelectCostAllocation(null)\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.All);
            // Level crumbs are chosen by id length. An empty id shows the fixed
            // CostAllocationEmpty text as a disabled crumb, and a non-empty id shows the level's
            // name. Because the two tests exclude each other, at most one level crumb appears.
            WriteLiteral("</breadcrumb-item>\r\n                        <breadcrumb-item ng-if=\"filter.costAllocationLevel.id.length == 0\" disabled>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CostAllocationEmpty);
            // The named level crumb is disabled until filter.costAllocationValue is set, and a
            // click calls onSelectCostAllocation with only the level. Value crumbs follow the same
            // id-length rule as level crumbs.
            WriteLiteral("</breadcrumb-item>\r\n                        <breadcrumb-item ng-if=\"filter.costAllocationLevel.id.length > 0\"\r\n                                        ng-disabled=\"filter.costAllocationValue == null\" \r\n                                        ng-click=\"$ctrl.onSelectCostAllocation(filter.costAllocationLevel)\">\r\n                            {{ filter.costAllocationLevel.name }}\r\n                        </breadcrumb-item>\r\n                        <breadcrumb-item ng-if=\"filter.costAllocationValue.id.length == 0\" disabled>\r\n                            <span text-format=\"{ stepname: filter.costAllocationLevel.name }\">");
            // text-format receives the level name as stepname alongside the
            // CostAllocationStepEmpty text.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CostAllocationStepEmpty);
            // The cost-allocation list appears only while the filter panel is visible, no value is
            // chosen yet and the level id is not the empty string. Its full and filtered inputs
            // both map items through $ctrl.getCostAllocationPath. This literal breaks inside
            // currentItemList and the next write supplies the rest, so the two must stay together.
            WriteLiteral("</span>\r\n                        </breadcrumb-item>\r\n                        <breadcrumb-item ng-if=\"filter.costAllocationValue.id.length > 0\" disabled>{{ filter.costAllocationValue.name }} </breadcrumb-item>\r\n                    </breadcrumb>\r\n                </div>\r\n            </div> \r\n        </div>       \r\n    </div>\r\n\r\n    <div class=\"flex-item fill section-separator\">\r\n        <div class=\"flex-item-content\">\r\n\r\n            <div class=\"flex-panel coldir\">\r\n                <div class=\"flex-item max-h-75 scroll-vertically\">\r\n                    <div class=\"ng-animate-allowed collapse-out expand-in\"\r\n                         ng-if=\"$ctrl.wizardContext.isCostAllocationFilterVisible && !filter.costAllocationValue && filter.costAllocationLevel.id != \'\'\">\r\n                        <cost-allocation-filter class=\"component item-group-filter-list min-h-0\"\r\n                                    list=\"$ctrl.itemList | map: $ctrl.getCostAllocationPath\"\r\n                                    filtered=\"$ctrl.currentItemLis");
            WriteLiteral("t | map: $ctrl.getCostAllocationPath\"\r\n                                    change=\"$ctrl.onSelectCostAllocation(level, value)\"\r\n                                    level=\"filter.costAllocationLevel\"\r\n                                    value=\"filter.costAllocationValue\">\r\n                        </cost-allocation-filter>\r\n                    </div>\r\n                </div>\r\n\r\n                <div class=\"flex-item fill\">\r\n                    <div class=\"flex-item-content\">\r\n                        <div id=\"itemList\"\r\n                            ui-grid=\"$ctrl.gridOptions\" \r\n                            style=\"height: 100%\" \r\n                            ui-grid-expandable\r\n                            ui-grid-selection \r\n                            grid-resize-watch=\"true\"\r\n                            grid-resize=\"$ctrl.onGridResized($event)\">\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n            \r\n    <div class=\"flex-item ");
            // Finishes the class attribute flex-item end begun by the previous write. The two
            // user-mode buttons test $ctrl.fitlerByUser with opposite ng-if conditions, so only
            // one shows, and each passes the opposite mode. For example, while fitlerByUser is
            // true, the ShowAll button appears and calls onUserModeChanged(false).
            WriteLiteral(@"end"">
        <shell-grid-scroll class=""component"" grid-element=""'itemList'"" />
    </div>

    <div class=""flex-item"">
        <div class=""footer-toolbar"">
            <div class=""flex-item bottom"">
                <button ng-if=""$ctrl.fitlerByUser""
                        type=""button""
                        ng-click=""$ctrl.onUserModeChanged(false)""
                        class=""btn btn-default btn-touch btn-info"">
                    <span class=""fa-solid fa-plus ssicon ssicon-plus""></span>
                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowAll);
            WriteLiteral(@"
                </button>
                <button ng-if=""!$ctrl.fitlerByUser""
                        type=""button""
                        ng-click=""$ctrl.onUserModeChanged(true)""
                        class=""btn btn-default btn-touch btn-info"">
                    <span class=""fa-solid fa-minus ssicon ssicon-minus""></span>
                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ShowMine);
            // Finish is rendered only while $ctrl.isCartMode is true, and it calls
            // $ctrl.closeCart.
            WriteLiteral(@"
                </button>
            </div>
            <div class=""flex-item fill""></div>
            <button class=""btn btn-default btn-touch btn-primary""
                    ng-if=""$ctrl.isCartMode""
                    type=""button""
                    ng-click=""$ctrl.closeCart()"">
                <span class=""fa-solid fa-check ssicon ssicon-finish""></span>
                <div>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Finish);
            // Closes the root panel opened by the first literal; any markup inserted above must
            // keep the nesting balanced.
            WriteLiteral("</div>\r\n            </button>\r\n        </div>\r\n    </div>\r\n</div>\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Filled by the MVC view activator through property injection. Until then it holds null,
        /// because default! only silences the nullable warning.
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
        /// <summary>
        /// Typed to dynamic to match the page's model type.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
