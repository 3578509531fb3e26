/*
 * Renders the restock page for a group of locations in one storage module. It shows a title with
 * the module name, a text filter that wraps a sort button, an item grid with a scroll helper, and
 * a footer. The footer holds cancel, mark-as-restocked and inventory buttons plus a prompt telling
 * the user to close the door, drawer or location. The server writes only localized labels;
 * filtering, sorting, selection and all actions are bound to the $ctrl controller in the browser.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources;
    using System.Text.Encodings.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Text.Json;
using Microsoft.Extensions.Options;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"db6bf0bf1e76b787175296635db676077002cf17863764c161a0b22057390019", @"/Views/Restock/FillGroup.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/FillGroup.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Restock_FillGroup : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited, so warning 1998 is silenced. The writes append to the output
        /// strictly in order, building one continuous section element.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral(@"
<section name=""restockFillGroup""
         cg-busy=""$ctrl.resourcePromise""
         class=""module-page form-horizontal"">

    <div class=""flex-panel coldir module-page-box"">
        <div class=""module-page-header"">
            <div class=""page-label fill"">
                <span>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RestockItems);
            // The info note under the title is present only when inventory during restock is
            // allowed. It carries the CheckQuantityBeforeRestock text, pairing with the inventory
            // button in the footer, which has the same condition.
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.storageModule}}</span>\r\n                <div class=\"description\"\r\n                     ng-if=\"$ctrl.canPerformInventoryDuringRestock\">\r\n                    <span class=\"fa-solid fa-circle-info ssicon ssicon-messagebox-info\"></span>\r\n                    <span class=\"small-text\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CheckQuantityBeforeRestock);
            // The sort button sits inside text-filter as projected content, so it is rendered
            // within the filter component. The filter reports changes through onFilter(filter).
            WriteLiteral(@"</span>
                </div>                
            </div>
            <text-filter filter=""$ctrl.filter"" 
                         class=""text-filter""
                         on-filter-changed=""$ctrl.onFilter(filter)"">
                <button class=""btn btn-flat btn-icon-small mr-3""
                        type=""button""
                        ng-click=""$ctrl.openSortSelector()""
                        disable-focus");
            // The title attribute holds one value piece. SortBy is not a literal, so the attribute
            // writer HTML-encodes it before writing it between the quotes.
            BeginWriteAttribute("title", " \r\n                        title=\"", 1180, "\"", 1237, 1);
WriteAttributeValue("", 1214, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 1214, 23, false);
            EndWriteAttribute();
            // The grid id "imageList" is referenced by the shell-grid-scroll element below as the
            // Angular string 'imageList'; both must change together.
            WriteLiteral(@">
                    <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                </button>                         
            </text-filter>
        </div>

        <div class=""flex-item fill section-separator"">
            <div class=""flex-item-content"">
                <div id=""imageList""
                        ui-grid=""$ctrl.gridOptions""
                        style=""height: 100%""
                        ui-grid-selection
                        grid-resize-watch=""true""
                        grid-resize=""$ctrl.onGridResized($event)"">
                </div>
            </div>
        </div>

        <div class=""flex-item end section-separator"">
                <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
        </div>

        <div class=""flex-item"">
            <div class=""footer-toolbar bottom"">
                <div class=""flex-panel autosize"">
                    <button type=""button""
                          ");
            // This write continues the button tag from the previous one. Cancel exists only while
            // vending is in progress and is disabled once a cancellation has started.
            WriteLiteral(@"  ng-if=""$ctrl.deviceInfo.isVendingInProgress""
                            ng-disabled=""$ctrl.isCancellingManipulation""
                            ng-click=""$ctrl.cancel()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);
            // Mark-as-restocked depends only on canDisplayProcessedButton and has no disabled
            // state, so it can be clicked with or without a grid selection.
            WriteLiteral(@"
                    </button>                
                    <button type=""button""
                            ng-if=""$ctrl.canDisplayProcessedButton""
                            ng-click=""$ctrl.setAsProcessed()""
                            class=""btn btn-default btn-touch btn-info"">
                        <span class=""fa-solid fa-reply-all ssicon ssicon-select_all""></span> ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.MarkAsRestocked);
            // Inventory stays disabled until a row is selected. A falsy currentSelectedId,
            // including 0, keeps it disabled.
            WriteLiteral(@"
                    </button>

                    <button class=""btn btn-default btn-touch btn-info""
                            ng-if=""$ctrl.canPerformInventoryDuringRestock""
                            type=""button""
                            ng-disabled=""!$ctrl.currentSelectedId""
                            ng-click=""$ctrl.onLocationInventory()"">
                        <span class=""fa-solid fa-inbox ssicon ssicon-inventory""></span>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.InventoryLocation);
            WriteLiteral(@"
                    </button>                        
                </div>

                <div class=""flex-item fill""></div>

                <div class=""primary-icon-container"">
                    <span class=""fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened""></span>
                    <div ng-if=""$ctrl.isDoorDevice"">");
            // The three prompts are mutually exclusive, so exactly one shows. Door devices get the
            // door text. For non-door devices, a controlled storage module gets the drawer text
            // and anything else gets the location text. For example, isDoorDevice false with
            // isControlledStorageModule true shows only CloseDrawerToContinue.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDoorToContinue);
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && $ctrl.isControlledStorageModule\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDrawerToContinue);
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && !$ctrl.isControlledStorageModule\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseLocationToContinue);
            WriteLiteral(@"</div>                    
                </div>
            </div>
        </div>
    </div>
</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The RazorInject properties are set from dependency injection at activation, before
        /// ExecuteAsync writes anything.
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
