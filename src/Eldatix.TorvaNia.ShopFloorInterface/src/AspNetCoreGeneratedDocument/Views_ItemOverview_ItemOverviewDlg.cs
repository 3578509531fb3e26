/*
 * Renders the markup for an AngularJS modal dialog about one item's locations and relations.
 * Server-side code supplies only localized labels from Resources.ServerResources; all data,
 * visibility and actions are bound on the client through $ctrl expressions. ExecuteAsync writes
 * fixed HTML pieces with WriteLiteral and places encoded label text between them with Write, or
 * with the BeginWriteAttribute, WriteAttributeValue and EndWriteAttribute sequence for tab
 * headings, so the calls must stay in document order. Five uib-tab panes share one active index,
 * $ctrl.activePageId, and each child component compares it with its own tab's index.
 */
namespace AspNetCoreGeneratedDocument
{
    using Resources = global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;

#line 1 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable restore
#line 2 "/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Localization; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.TagHelpers; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden
#nullable disable
#nullable restore
#line 1 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// The Sha256 checksums of the dialog template and of _ViewImports.cshtml let runtime
    /// compilation tell whether either file has changed. The Identifier metadata is the path under
    /// which this view is found. CreateNewOnMetadataUpdate makes a hot reload replace the type with
    /// a new one instead of patching it. The RazorPage&lt;dynamic&gt; base gives the view no typed
    /// model.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"fff6da2c5aedbb119f5944a6ff63cb9282f61be75027f7beeff73d77649b799a", @"/Views/ItemOverview/ItemOverviewDlg.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ItemOverview/ItemOverviewDlg.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_ItemOverview_ItemOverviewDlg : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Opens the dialog section and leaves the title heading open for the label written
            // next.
            WriteLiteral("\r\n<section name=\"itemOverviewDlg\"\r\n         class=\"modal-busy flex-panel coldir\">\r\n    <div class=\"modal-header\">\r\n        <h3 class=\"modal-title\">");
#nullable restore
#line 5 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
                           // Write HTML-encodes the localized string, while WriteLiteral copies
                           // its text unchanged, so a translation containing < or & appears as
                           // text instead of markup.
                           Write(Resources.ServerResources.AllItemLocations);

#line default
#line hidden
#nullable disable
            // The title ends with a dash and the item-alias component for $ctrl.viewModel.item.
            // The body's id modalBody is the target of the footer's shell-container-scroll
            // selector, so renaming it breaks that control. Both the busy overlay and the error
            // handler watch $ctrl.loadPromise, and ng-if on isInitialized keeps the tab set out of
            // the DOM until the controller sets that flag. The tabs appear only when isEmpty
            // evaluates to false; any other value falls to the no-data branch further down.
            WriteLiteral(@" 
            <span>-</span>
            <item-alias item-identification=""$ctrl.viewModel.item""></item-alias>
        </h3>
    </div>

    <div id=""modalBody""
         promise-handler=""{error:$ctrl.loadPromise}""
         cg-busy=""[$ctrl.loadPromise]""    
         class=""modal-body flex-item fill"">
        <div class=""h-100"" ng-if=""$ctrl.isInitialized"">
            <div class=""h-100"" ng-switch=""$ctrl.isEmpty"">
                <div ng-switch-when=""false"" class=""tabset-fill content-padding"">
                    <uib-tabset class=""tabset""
                                active=""$ctrl.activePageId""
                                type=""pills"">
                        <uib-tab");
            // Begins the heading attribute of tab 1. The numbers are character positions in the
            // .cshtml file that map output back to it and do not change the written text, and the
            // final 1 says one value part follows. The suffix offset 986 minus the value offset
            // 953 gives the value length 33 passed below.
            BeginWriteAttribute("heading", " heading=\"", 943, "\"", 986, 1);
#nullable restore
#line 22 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
// isLiteral false makes the localized heading HTML-encoded, the same way Write treats the title.
WriteAttributeValue("", 953, Resources.ServerResources.AlternativeItems, 953, 33, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Tab 1 exists only while relationState.hasAlternativeItems is true. Its is-active
            // compares activePageId with this tab's index 1, so changing either number alone
            // breaks activation. The two counts become booleans here: counts 0 for alternatives
            // and 3 for master alternatives pass relations=false and master-relations=true.
            // sort-by="null" passes no sort order, and the tabs with selectable rows all route
            // selections to the same onRowSelectionChanged(item).
            WriteLiteral(@"
                                ng-if=""$ctrl.relationState.hasAlternativeItems""
                                index=""1"">
                            <item-alternative-relations class=""component fill""
                                                    is-active=""$ctrl.activePageId == 1""
                                                    item=""$ctrl.viewModel.item""
                                                    sort-by=""null""
                                                    disabled-items=""$ctrl.disabledItems""
                                                    selected-cost-allocations=""$ctrl.viewModel.selectedCostAllocations""
                                                    master-relations=""$ctrl.relationState.masterAlternativeItemsCount > 0""
                                                    relations=""$ctrl.relationState.alternativeItemsCount > 0""
                                                    selection-change=""$ctrl.onRowSelectionChanged(item)""></item-alternative-relations>
                        </uib-tab>
                    
                        <uib-tab");
            // Heading for tab 2, built the same way as tab 1, with a 30-character value span (2144
            // minus 2114).
            BeginWriteAttribute("heading", " heading=\"", 2104, "\"", 2144, 1);
#nullable restore
#line 36 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
WriteAttributeValue("", 2114, Resources.ServerResources.AssemblyItems, 2114, 30, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Tab 2 depends on relationState.hasAssemblies. Inside it, ng-switch on
            // viewModel.item.isAssembly renders assembly-items only when that value is true and
            // item-assembly-relation otherwise. Only one of the two is ever in the DOM, so both
            // can use is-active for index 2. The create button is hidden by negating
            // viewModel.allowCreateAssembly, and its action calls onCreateAssembly().
            WriteLiteral(@"
                                ng-if=""$ctrl.relationState.hasAssemblies""
                                index=""2"" >
                            <div ng-switch=""$ctrl.viewModel.item.isAssembly""
                                class=""stretch-vertically"">
                                <assembly-items class=""component fill""
                                                        is-active=""$ctrl.activePageId == 2""
                                                        item=""$ctrl.viewModel.item""
                                                        disabled-items=""$ctrl.disabledItems""                                                
                                                        ng-switch-when=""true""
                                                        selected-cost-allocations=""$ctrl.viewModel.selectedCostAllocations""
                                                        selection-change=""$ctrl.onRowSelectionChanged(item)""
                                                        hide-create-assembly=""!$ctrl.viewModel.allowCreateAssembly""
                                                        create-assembly=""$ctrl.onCreateAssembly()""></assemb");
            // Completes the closing tag started in the previous literal; the two calls together
            // write </assembly-items>, so edits must keep the split pieces joined correctly.
            WriteLiteral(@"ly-items>

                                <item-assembly-relation class=""component fill""
                                                        is-active=""$ctrl.activePageId == 2""
                                                        item=""$ctrl.viewModel.item""
                                                        disabled-items=""$ctrl.disabledItems""
                                                        ng-switch-default
                                                        selected-cost-allocations=""$ctrl.viewModel.selectedCostAllocations""
                                                        selection-change=""$ctrl.onRowSelectionChanged(item)""></item-assembly-relation>
                            </div>
                        </uib-tab>
                        
                        <uib-tab");
            // Heading for tab 3, with a 31-character value span starting at offset 4177.
            BeginWriteAttribute("heading", " heading=\"", 4167, "\"", 4208, 1);
#nullable restore
#line 57 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
WriteAttributeValue("", 4177, Resources.ServerResources.StockLocations, 4177, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Tab 3 is shown only when locationList has entries. AngularJS expressions yield
            // undefined for a property of null, so a null list hides the tab just as an empty one
            // does. Unlike tabs 4 and 5, its sort order comes from the controller through
            // locationListSortCells.
            WriteLiteral(@"
                                ng-if=""$ctrl.locationList.length > 0""
                                index=""3"">
                            <list-data list-data=""$ctrl.locationList""
                                    layout=""$ctrl.locationsLayoutDef""
                                    sort-by=""$ctrl.locationListSortCells""
                                    class=""component fill""
                                    is-active=""$ctrl.activePageId == 3""></list-data>
                        </uib-tab>

                        <uib-tab");
            // Heading for tab 4, encoded the same way as the other headings.
            BeginWriteAttribute("heading", " heading=\"", 4759, "\"", 4797, 1);
#nullable restore
#line 67 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
WriteAttributeValue("", 4769, Resources.ServerResources.PickedItems, 4769, 28, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Tab 4 applies the same length rule to pickedList and uses a fixed ascending sort on
            // definitionValue written into the markup.
            WriteLiteral(@"
                                ng-if=""$ctrl.pickedList.length > 0""
                                index=""4"">
                            <list-data list-data=""$ctrl.pickedList""
                                    layout=""$ctrl.pickedLayoutDef""
                                    sort-by=""{ name: 'definitionValue', direction: 'asc' }""
                                    class=""component fill""
                                    is-active=""$ctrl.activePageId == 4""></list-data>
                        </uib-tab>

                        <uib-tab");
            // Heading for tab 5.
            BeginWriteAttribute("heading", " heading=\"", 5359, "\"", 5400, 1);
#nullable restore
#line 77 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
WriteAttributeValue("", 5369, Resources.ServerResources.PurchaseOrders, 5369, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Tab 5 lists purchaseOrderList sorted ascending by orderId. After the tab set closes,
            // the ng-switch-default branch covers every isEmpty value other than false, including
            // an undefined flag.
            WriteLiteral(@"
                                ng-if=""$ctrl.purchaseOrderList.length > 0""
                                index=""5"">
                            <list-data list-data=""$ctrl.purchaseOrderList""
                                    layout=""$ctrl.purchaseOrdersLayoutDef""
                                    sort-by=""{ name: 'orderId', direction: 'asc' }""
                                    class=""component fill""
                                    is-active=""$ctrl.activePageId == 5""></list-data>
                        </uib-tab>                
                    </uib-tabset>                                   
                </div>
                <div class=""flex-panel coldir center text-hint"" ng-switch-default>
                    <h3>");
#nullable restore
#line 88 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
                   // Shown in place of the tabs when there is nothing to list.
                   Write(Resources.ServerResources.NoDataAvailable);

#line default
#line hidden
#nullable disable
            // The error line requires loadPromise to be falsy and locationList or
            // purchaseOrderList to be strictly null. Because === null tells a null source apart
            // from an empty array, an empty list hides its tab without raising this message.
            WriteLiteral("</h3>\r\n                </div>\r\n            </div>                \r\n        </div>\r\n    </div>\r\n\r\n    <ul class=\"notification-bar\">\r\n        <li ng-if=\"!$ctrl.loadPromise && ($ctrl.locationList === null || $ctrl.purchaseOrderList === null)\"\r\n            class=\"notification-bar-error\">");
#nullable restore
#line 97 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
                                                                       // Localized text for that error, encoded like the
                                                                       // other labels.
                                                                       Write(Resources.ServerResources.AdminPortalNotAvailable);

#line default
#line hidden
#nullable disable
            // The footer's scroll control finds the body through the selector '#modalBody', and
            // the only button closes the dialog through $ctrl.cancel().
            WriteLiteral("</li>\r\n    </ul>\r\n\r\n    <div class=\"modal-footer\">\r\n        <div class=\"pull-left\">\r\n            <shell-container-scroll class=\"component inline\" selector=\"\'#modalBody\'\"></shell-container-scroll>\r\n        </div>\r\n\r\n        <button class=\"btn btn-default\"\r\n                type=\"button\"\r\n                ng-click=\"$ctrl.cancel()\">\r\n            <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span>\r\n            <span>");
#nullable restore
#line 108 "/Views/ItemOverview/ItemOverviewDlg.cshtml"
              // Cancel label, written after the icon span.
              Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Closes the footer and the section opened at the start; the literals in this method
            // must stay balanced as a whole.
            WriteLiteral("</span>\r\n        </button>\r\n    </div>\r\n</section>\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are set by the view activator from dependency injection
        /// before ExecuteAsync runs, and the private setters keep the page body from replacing
        /// them.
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
