/*
 * Renders the related-items modal as literal HTML with AngularJS bindings. There are no tag
 * helpers, and only localized captions come from the server. In the browser the body picks one of
 * two layouts. When $ctrl.hasMultipleRelations is true it shows tabs; otherwise it shows a single
 * relation component chosen by $ctrl.relationType. Both layouts bind the same controller state
 * (item, disabledItems, selectedCostAllocations) and report row selection through
 * $ctrl.onRowSelectionChanged(item), so renaming a controller member means editing both layouts.
 */
namespace AspNetCoreGeneratedDocument
{
    #line 1 "Views/ItemRelation/ItemRelationDlg.cshtml"
    
    #line default
    #line hidden
    #nullable restore
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable restore
#line 2 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
#nullable restore
#line 3 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia;

#line default
#line hidden
#nullable restore
#line 4 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.SystemTest;

#line default
#line hidden
#nullable restore
#line 5 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable restore
#line 6 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable restore
#line 7 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models.Lists;

#line default
#line hidden
#nullable restore
#line 8 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Filters;

#line default
#line hidden
#nullable restore
#line 9 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers;

#line default
#line hidden
#nullable restore
#line 10 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Settings;

#line default
#line hidden
#nullable restore
#line 11 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Admin;

#line default
#line hidden
#nullable restore
#line 12 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Controllers.Demo;

#line default
#line hidden
#nullable restore
#line 13 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Configuration;

#line default
#line hidden
#nullable restore
#line 14 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Localization;

#line default
#line hidden
#nullable restore
#line 15 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Localization;

#line default
#line hidden
#nullable restore
#line 16 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Http;

#line default
#line hidden
#nullable restore
#line 17 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Authentication;

#line default
#line hidden
#nullable restore
#line 18 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable restore
#line 19 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.ViewFeatures;

#line default
#line hidden
#nullable restore
#line 20 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden
#nullable restore
#line 21 "/Views/_ViewImports.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
#nullable restore
#line 22 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.RateLimiting;

#line default
#line hidden
#nullable restore
    #nullable restore
    #line 1 "Views/ItemRelation/ItemRelationDlg.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
#nullable restore
    // Pairs SHA-256 checksums with the paths of the dialog's .cshtml source and of the shared
    // _ViewImports file.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"056b3d8ebe3ee8e44701b778b73c8b601c0c535083dfc219ab15efa20d352001", @"/Views/ItemRelation/ItemRelationDlg.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ItemRelation/ItemRelationDlg.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_ItemRelation_ItemRelationDlg : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the dialog in one pass. It is async only to match RazorPage and awaits nothing,
        /// which is why warning 1998 is switched off around it.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Opens the section and header. The title is the RelatedItems caption, then a dash,
            // then the item-alias component for $ctrl.item.
            WriteLiteral("\r\n<section name=\"itemRelationDlg\"\r\n        class=\"flex-panel coldir\">\r\n    <div class=\"modal-header\">\r\n        <h3 class=\"modal-title\">\r\n            ");
#nullable restore
#line 5 "Views/ItemRelation/ItemRelationDlg.cshtml"
       // Write HTML-encodes the caption.
       Write(ServerResources.RelatedItems);

#line default
#line hidden
#nullable disable
            // ng-switch on hasMultipleRelations. The "true" branch holds the tabset, and any other
            // value falls through to the ng-switch-default layout further down.
            // active="$ctrl.activePageId" binds the open tab to the index attributes of the tabs.
            WriteLiteral("\r\n            <span>-</span>\r\n            <item-alias item-identification=\"$ctrl.item\"></item-alias>\r\n        </h3>\r\n    </div>\r\n    <div class=\"modal-body flex-item fill\"\r\n         ng-switch=\"$ctrl.hasMultipleRelations\">\r\n        <div ng-switch-when=\"true\"\r\n             class=\"tabset-fill content-padding\">\r\n            <uib-tabset class=\"tabset\"\r\n                        active=\"$ctrl.activePageId\"\r\n                        type=\"pills\">\r\n                <uib-tab");
            // The numbers are offsets into the .cshtml source: 711 is where the prefix starts and
            // 754 where the suffix starts, and the final argument says there is one value part.
            // Example: 721 − 711 = 10, the length of ' heading="', and 721 + 33 = 754, where 33 is
            // the length of @ServerResources.AlternativeItems.
            BeginWriteAttribute("heading", " heading=\"", 711, "\"", 754, 1);
#nullable restore
#line 15 "Views/ItemRelation/ItemRelationDlg.cshtml"
// isLiteral is false, so the caption is treated as an expression value and written HTML-encoded
// inside the heading attribute.
WriteAttributeValue("", 721, ServerResources.AlternativeItems, 721, 33, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote of the heading attribute.
            EndWriteAttribute();
            // Tab 1 exists only when hasAlternativeItems is truthy. is-active compares
            // activePageId with 1, so the index attribute and that comparison must change
            // together. The count bindings become booleans: a masterAlternativeItemsCount of 0
            // gives false, and 3 gives true.
            WriteLiteral("\r\n                         ng-if=\"$ctrl.relationState.hasAlternativeItems\"\r\n                         index=\"1\">\r\n                    <item-alternative-relations class=\"component fill\"\r\n                                              is-active=\"$ctrl.activePageId == 1\"\r\n                                              item=\"$ctrl.item\"\r\n                                              disabled-items=\"$ctrl.disabledItems\"\r\n                                              selected-cost-allocations=\"$ctrl.selectedCostAllocations\"\r\n                                              master-relations=\"$ctrl.relationState.masterAlternativeItemsCount > 0\"\r\n                                              relations=\"$ctrl.relationState.alternativeItemsCount > 0\"\r\n                                              selection-change=\"$ctrl.onRowSelectionChanged(item)\"></item-alternative-relations>\r\n                </uib-tab>\r\n                <uib-tab");
            // Same attribute pattern for the spare-parts tab. 1692 − 1682 = 10 for the prefix, and
            // 1692 + 27 = 1719 for the suffix.
            BeginWriteAttribute("heading", " heading=\"", 1682, "\"", 1719, 1);
#nullable restore
#line 26 "Views/ItemRelation/ItemRelationDlg.cshtml"
// 27 is the length of @ServerResources.SpareParts.
WriteAttributeValue("", 1692, ServerResources.SpareParts, 1692, 27, false);

#line default
#line hidden
#nullable disable
            // Closes the spare-parts heading attribute.
            EndWriteAttribute();
            // Tab 2 mirrors tab 1, using the spare-part flag and counts and index 2.
            WriteLiteral("\r\n                         ng-if=\"$ctrl.relationState.hasSpareParts\"\r\n                         index=\"2\">\r\n                    <item-sparepart-relations class=\"component fill\"\r\n                                              is-active=\"$ctrl.activePageId == 2\"\r\n                                              item=\"$ctrl.item\"\r\n                                              disabled-items=\"$ctrl.disabledItems\"\r\n                                              selected-cost-allocations=\"$ctrl.selectedCostAllocations\"\r\n                                              master-relations=\"$ctrl.relationState.masterSparePartsCount > 0\"\r\n                                              relations=\"$ctrl.relationState.sparePartsCount > 0\"\r\n                                              selection-change=\"$ctrl.onRowSelectionChanged(item)\"></item-sparepart-relations>\r\n                </uib-tab>                \r\n                <uib-tab");
            // Matching-items heading. 2651 + 30 = 2681, where 30 is the length of
            // @ServerResources.MatchingItems.
            BeginWriteAttribute("heading", " heading=\"", 2641, "\"", 2681, 1);
#nullable restore
#line 37 "Views/ItemRelation/ItemRelationDlg.cshtml"
// Encoded caption for the matching-items tab.
WriteAttributeValue("", 2651, ServerResources.MatchingItems, 2651, 30, false);

#line default
#line hidden
#nullable disable
            // Closes the matching-items heading attribute.
            EndWriteAttribute();
            // Tab 3 passes no master or relation counts, only the shared item, disabled items,
            // cost allocations and selection callback.
            WriteLiteral("\r\n                         ng-if=\"$ctrl.relationState.hasMatchingItems\"\r\n                         index=\"3\">\r\n                    <item-matching-relation class=\"component fill\"\r\n                                            is-active=\"$ctrl.activePageId == 3\"\r\n                                            item=\"$ctrl.item\"\r\n                                            disabled-items=\"$ctrl.disabledItems\"\r\n                                            selected-cost-allocations=\"$ctrl.selectedCostAllocations\"\r\n                                            selection-change=\"$ctrl.onRowSelectionChanged(item)\"></item-matching-relation>\r\n                </uib-tab>                \r\n                <uib-tab");
            // Assembly heading. 3391 + 30 = 3421, where 30 is the length of
            // @ServerResources.AssemblyItems.
            BeginWriteAttribute("heading", " heading=\"", 3381, "\"", 3421, 1);
#nullable restore
#line 47 "Views/ItemRelation/ItemRelationDlg.cshtml"
// Encoded caption for the assembly tab.
WriteAttributeValue("", 3391, ServerResources.AssemblyItems, 3391, 30, false);

#line default
#line hidden
#nullable disable
            // Closes the assembly heading attribute.
            EndWriteAttribute();
            // Tab 4 switches on item.isAssembly. When it is true, assembly-items is shown with the
            // create-assembly action, which is hidden when viewModel.allowCreateAssembly is falsy.
            // Any other value shows item-assembly-relation. The single-component layout follows,
            // chosen by relationType.
            WriteLiteral("\r\n                         ng-if=\"$ctrl.relationState.hasAssemblies\"\r\n                         index=\"4\" >\r\n                    <div ng-switch=\"$ctrl.item.isAssembly\"\r\n                        class=\"stretch-vertically\">\r\n                        \u003Cassembly-items class=\"component fill\"\r\n                                                is-active=\"$ctrl.activePageId == 4\"\r\n                                                item=\"$ctrl.item\"\r\n                                                disabled-items=\"$ctrl.disabledItems\"\r\n                                                ng-switch-when=\"true\"\r\n                                                selected-cost-allocations=\"$ctrl.selectedCostAllocations\"\r\n                                                selection-change=\"$ctrl.onRowSelectionChanged(item)\"\r\n                                                hide-create-assembly=\"!$ctrl.viewModel.allowCreateAssembly\"\r\n                                                create-assembly=\"$ctrl.onCreateAssembly()\">\u003C/assembly-items>\r\n\r\n                " +
                "        <item-assembly-relation class=\"component fill\"\r\n                                                is-active=\"$ctrl.activePageId == 4\"\r\n                                                item=\"$ctrl.item\"\r\n                                                disabled-items=\"$ctrl.disabledItems\"\r\n                                                ng-switch-default\r\n                                                selected-cost-allocations=\"$ctrl.selectedCostAllocations\"\r\n                                                selection-change=\"$ctrl.onRowSelectionChanged(item)\"></item-assembly-relation>\r\n                    </div>\r\n                </uib-tab>                \r\n\r\n            </uib-tabset>                                   \r\n        </div>\r\n\r\n        <div ng-switch-default\r\n            class=\"flex-item-content content-padding\">\r\n            <div class=\"stretch-vertically\"\r\n                 ng-switch=\"$ctrl.relationType\">\r\n                <item-alternative-relations class=\"component fill\"");
            // relationType is compared with literal strings. A value matching none of
            // AlternativeItem, SparePart, MatchingItem or Assembly leaves this area empty. These
            // components get no is-active, because only one of them is shown.
            WriteLiteral(@"
                                            ng-switch-when=""AlternativeItem""
                                            item=""$ctrl.item""
                                            disabled-items=""$ctrl.disabledItems""
                                            selected-cost-allocations=""$ctrl.selectedCostAllocations""
                                            master-relations=""$ctrl.relationState.masterAlternativeItemsCount > 0""
                                            relations=""$ctrl.relationState.alternativeItemsCount > 0""
                                            selection-change=""$ctrl.onRowSelectionChanged(item)""></item-alternative-relations>
                <item-sparepart-relations class=""component fill""
                                            ng-switch-when=""SparePart""
                                            item=""$ctrl.item""
                                            disabled-items=""$ctrl.disabledItems""
                                            selected-cost-allocations=""$ctrl.selectedCostAllocations""
    ");
            // This call picks up partway through the spare-parts element. Consecutive WriteLiteral
            // calls concatenate, so the element renders unbroken.
            WriteLiteral(@"                                        master-relations=""$ctrl.relationState.masterSparePartsCount > 0""
                                            relations=""$ctrl.relationState.sparePartsCount > 0""
                                            selection-change=""$ctrl.onRowSelectionChanged(item)""></item-sparepart-relations>
                <item-matching-relation class=""component fill""
                                        ng-switch-when=""MatchingItem""
                                        item=""$ctrl.item""
                                        disabled-items=""$ctrl.disabledItems""
                                        selected-cost-allocations=""$ctrl.selectedCostAllocations""
                                        selection-change=""$ctrl.onRowSelectionChanged(item)""></item-matching-relation>

                <div class=""stretch-vertically""
                        ng-switch-when=""Assembly"">
                    <div class=""stretch-vertically""
                         ng-switch=""$ctrl.item.isAssembly"">
                        <a");
            // Finishes the element name assembly-items, which the previous call split. The
            // Assembly case nests the same isAssembly switch as tab 4.
            WriteLiteral(@"ssembly-items class=""component fill""
                                                item=""$ctrl.item""
                                                disabled-items=""$ctrl.disabledItems""
                                                ng-switch-when=""true""
                                                selected-cost-allocations=""$ctrl.selectedCostAllocations""
                                                selection-change=""$ctrl.onRowSelectionChanged(item)""
                                                hide-create-assembly=""!$ctrl.viewModel.allowCreateAssembly""
                                                create-assembly=""$ctrl.onCreateAssembly()""></assembly-items>
                        <item-assembly-relation class=""component fill""
                                                item=""$ctrl.item""
                                                disabled-items=""$ctrl.disabledItems""
                               ");
            // Completes the assembly relation element and closes both layouts. The footer offers
            // only Cancel, so selections leave the dialog through onRowSelectionChanged.
            WriteLiteral(@"                 ng-switch-default
                                                selected-cost-allocations=""$ctrl.selectedCostAllocations""
                                                selection-change=""$ctrl.onRowSelectionChanged(item)""></item-assembly-relation>
                    </div>
                </div>
            </div>
        </div>

    </div>
    <div class=""modal-footer"">
        <button class=""btn btn-default""
                type=""button"" 
                ng-click=""$ctrl.cancel()"">
            <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line 104 "Views/ItemRelation/ItemRelationDlg.cshtml"
                                                                // Cancel caption, encoded, placed after the icon.
                                                                Write(ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Closes the footer and the section opened at the start.
            WriteLiteral("\r\n        </button>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Filled in by the view activator through dependency injection before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        /// <summary>
        /// Injected URL helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        /// <summary>
        /// Injected view component helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        /// <summary>
        /// Injected JSON helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Injected HTML helper.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
