/*
 * Renders the restock summary page: a localized title with a sort button, a ui-grid list, an
 * optional inventory-changes panel, a row of conditional action buttons and a Finish button. It
 * writes fixed markup with WriteLiteral and HTML-encoded ServerResources labels with Write or
 * WriteAttributeValue, in one pass with no tag helpers. Which panels and buttons appear is decided
 * in the browser by ng-if expressions on $ctrl, so the server sends the same HTML whatever the
 * state of the list being summarized.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    #line hidden
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"5bfaa23745e58e515e14501a1d4e293b70f649a4992d445cc7a8084cda8adcc0", @"/Views/Restock/Summary.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/Summary.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Restock_Summary : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (8,2)-(97,12) "/Views/Restock/Summary.cshtml"
// The section's promise-handler and cg-busy attributes pass $ctrl.loadPromise and
// $ctrl.resourcePromise to client directives and are copied unchanged.
WriteLiteral(@"
<section name=""restockSummary""
        promise-handler=""{error:$ctrl.loadPromise}""
         cg-busy=""[$ctrl.loadPromise, $ctrl.resourcePromise]""
         class=""module-page form-horizontal"">

    <div class=""flex-panel coldir"">
        <div class=""flex-panel coldir fill module-page-box"">
            <div class=""module-page-header"">
                <div class=""page-label fill"">
                    <span>");
#nullable restore
#line (17,26)-(17,95) "/Views/Restock/Summary.cshtml"
            // Write HTML-encodes the localized title before it is placed in the span.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RestockSummary);

#line default
#line hidden
#nullable disable
            // The sort button is type button and calls $ctrl.openSortSelector(); its title is
            // written separately below so the label can be encoded inside the quotes.
            WriteLiteral("</span>\r\n                </div>\r\n\r\n                <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.openSortSelector()\"\r\n                        disable-focus");
            // The prefix here includes a line break and indentation: 2 + 24 spaces + 7 for title="
            // gives 33 characters. Starting at 753, that puts the value at 753 + 33 = 786; a
            // 23-character value then puts the closing quote at 786 + 23 = 809.
            BeginWriteAttribute("title", "\r\n                        title=\"", 753, "\"", 809, 1);
#nullable restore
#line (22,42)-(22,51) "/Views/Restock/Summary.cshtml"
// isLiteral false makes the SortBy text HTML-encoded inside the title attribute, which is the
// button's only text since its content is an icon.
WriteAttributeValue("", 786, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 786, 23, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote of title before the literal that closes the button's start
            // tag.
            EndWriteAttribute();
            // Exactly one of two blocks carries section-separator. With no inventory changes, the
            // scroll footer under the grid gets it through ng-class. Otherwise, the
            // inventory-changes block, shown only when $ctrl.inventoryChanges.length > 0, carries
            // it. shell-grid-scroll finds the grid through the string literal 'summaryList',
            // matching the grid's id.
            WriteLiteral(@">
                    <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                </button>
            </div>

            <div class=""flex-item fill section-separator"">
                <div class=""flex-item-content"">
                    <div id=""summaryList""
                         ui-grid=""$ctrl.gridOptions""
                         style=""height: 100%;""
                         grid-resize-watch=""true""
                         grid-resize=""$ctrl.onGridResized($event)""></div>
                </div>
            </div>
            <div class=""flex-item end""
                 ng-class=""{'section-separator' : $ctrl.inventoryChanges.length <= 0 }"">
                <shell-grid-scroll class=""component"" grid-element=""'summaryList'"" />
            </div>

            <div ng-if=""$ctrl.inventoryChanges.length > 0""
                 class=""flex-item fill section-separator"">
                <inventory-changes class=""component flex-item-content""
              ");
            // Continues the indentation left open by the previous literal and binds the
            // component's list to $ctrl.inventoryChanges.
            WriteLiteral(@"                      inventory-list=""$ctrl.inventoryChanges""></inventory-changes>
            </div>

            <div class=""flex-item"">
                <div class=""footer-toolbar"">
                    <button type=""button""
                            ng-if=""$ctrl.allowReopenLocations""
                            ng-click=""$ctrl.reopenLocations()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened""></span>
                        ");
#nullable restore
#line (51,25)-(51,94) "/Views/Restock/Summary.cshtml"
            // The Reopen location button exists only while $ctrl.allowReopenLocations is truthy
            // and calls $ctrl.reopenLocations().
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ReopenLocation);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                    </button>
                    <button type=""button""
                            ng-if=""$ctrl.allowReopenRolo""
                            ng-click=""$ctrl.reopenRolo()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened""></span>
                        ");
#nullable restore
#line (56,25)-(56,88) "/Views/Restock/Summary.cshtml"
            // The encoded label for the button gated by $ctrl.allowReopenRolo, which calls
            // $ctrl.reopenRolo().
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ReopenRolo);

#line default
#line hidden
#nullable disable
            // Two separate flags control the comment button. ng-if on $ctrl.allowComment decides
            // whether it exists, and ng-disabled on $ctrl.isCommentEnabled decides whether it can
            // be clicked. For example, allowComment true with isCommentEnabled false shows a
            // disabled button.
            WriteLiteral(@"
                    </button>
                    <button type=""button""
                            ng-if=""$ctrl.allowComment""
                            ng-click=""$ctrl.comment()""
                            ng-disabled=""!$ctrl.isCommentEnabled""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-comment ssicon ssicon-comment""></span>
                        ");
#nullable restore
#line (62,25)-(62,85) "/Views/Restock/Summary.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Comment);

#line default
#line hidden
#nullable disable
            // The cancel-remaining button needs both $ctrl.itemActionList.isPurchaseOrder and
            // $ctrl.allowDiscardRest to be truthy, and calls $ctrl.cancelRest().
            WriteLiteral(@"
                    </button>

                    <button type=""button""
                            ng-if=""$ctrl.itemActionList.isPurchaseOrder && $ctrl.allowDiscardRest""
                            ng-click=""$ctrl.cancelRest()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-arrow-down ssicon ssicon-scrap""></span>
                        ");
#nullable restore
#line (68,25)-(68,103) "/Views/Restock/Summary.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CancelRemainingQuantity);

#line default
#line hidden
#nullable disable
            // The scrap-remaining button shares the $ctrl.allowDiscardRest gate but tests
            // isServiceType instead and calls $ctrl.scrapRest(). The two discard buttons have
            // independent ng-if conditions, each checked on its own.
            WriteLiteral(@"
                    </button>

                    <button type=""button""
                            ng-if=""$ctrl.itemActionList.isServiceType && $ctrl.allowDiscardRest""
                            ng-click=""$ctrl.scrapRest()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-arrow-down ssicon ssicon-scrap""></span>
                        ");
#nullable restore
#line (74,25)-(74,98) "/Views/Restock/Summary.cshtml"
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.ScrapRemainingQuantity);

#line default
#line hidden
#nullable disable
            // The footer holds a single action: a fill spacer pushes Finish to the right, and
            // Finish calls $ctrl.close().
            WriteLiteral(@"
                    </button>
                </div>
            </div>            
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <div class=""flex-item fill""></div>
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.close()"">
                    <span class=""fa-solid fa-chevron-right ssicon ssicon-b_forward""></span> ");
#nullable restore
#line (87,91)-(87,146) "/Views/Restock/Summary.cshtml"
                                                                                              // Write HTML-encodes the localized Finish label.
                                                                                              Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Finish);

#line default
#line hidden
#nullable disable
            // Closes the footer, the outer panel and the section opened at the top of the page.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n\r\n    </div>\r\n</section>");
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
