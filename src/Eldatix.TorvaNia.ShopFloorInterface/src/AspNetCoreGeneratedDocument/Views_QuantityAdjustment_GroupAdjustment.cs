/*
 * Renders the screen for placing or withdrawing items in a storage module. The header holds the
 * localized title, the module name, a sort button and a text filter. Below it sit a selectable
 * ui-grid with its scroll control and a footer whose buttons and prompts follow the vending state
 * held by $ctrl. ExecuteAsync writes fixed markup and interleaves HTML-encoded resource strings
 * from ServerResources and, for the lot number label, from GlobalResources. Every condition on the
 * page is evaluated in the browser, so changing when a button appears means changing the
 * controller flag it reads.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"5c693d20aa31d973d653fa6ef562aad34c1e3230c5b11b1d0dfe9566c8a7bbc8", @"/Views/QuantityAdjustment/GroupAdjustment.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/QuantityAdjustment/GroupAdjustment.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_QuantityAdjustment_GroupAdjustment : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n<section name=\"quantityAdjustmentGroup\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PlaceOrWithdrawItem);
            // The module name comes from $ctrl.storageModule and is bound in the browser, not
            // written by the server.
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.storageModule}}</span> \r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            // Opens the title attribute. The prefix sits at offset 635, the closing quote at 687,
            // and one value part follows.
            BeginWriteAttribute("title", "\r\n                    title=\"", 635, "\"", 687, 1);
#nullable restore
#line (14,34)-(14,81) "/QuantityAdjustment/GroupAdjustment.cshtml"
// 635 plus the 29-character prefix (a line break, 20 spaces and title=") gives 664, and 664 + 23 =
// 687, where the suffix begins. false means the SortBy text is HTML-encoded.
WriteAttributeValue("", 664, Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.SortBy, 664, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The text filter reports edits through onFilter(filter). ui-grid-selection turns on
            // row selection for this grid. The id "imageList" must stay equal to the grid-element
            // value of shell-grid-scroll.
            WriteLiteral("\r\n                    disable-focus>\r\n                <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n            </button>\r\n\r\n            <text-filter filter=\"$ctrl.filter\" \r\n                         class=\"text-filter\"\r\n                         on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>              \r\n        </div>\r\n\r\n        <div class=\"flex-item fill section-separator\">\r\n            <div class=\"flex-item-content\">\r\n                <div id=\"imageList\"\r\n                        ui-grid=\"$ctrl.gridOptions\"\r\n                        ui-grid-selection\r\n                        style=\"height: 100%\"\r\n                        grid-resize-watch=\"true\"\r\n                        grid-resize=\"$ctrl.onGridResized($event)\">\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item end section-separator\">\r\n                <shell-grid-scroll class=\"component\" grid-element=\"'imageList'\" />\r\n        </div>\r\n\r\n        <div class=\"flex-item\">\r\n");
            // Cancel uses ng-show, so it stays in the DOM and is only hidden when no vending is in
            // progress. It is disabled while isCancellingManipulation is true.
            WriteLiteral(@"            <div class=""footer-toolbar bottom"">
                <button type=""button""
                        ng-show=""$ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        ng-click=""$ctrl.cancel()""
                        class=""btn btn-default btn-touch btn-info"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>
                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);
            // Confirm exists only while isConfirmVisible is true, and it is disabled during a
            // cancellation.
            WriteLiteral(@"
                </button>

                <button class=""btn btn-default btn-touch btn-info""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        ng-if=""$ctrl.isConfirmVisible""
                        type=""button""
                        ng-click=""$ctrl.confirm()"">
                    <span class=""fa-solid fa-check ssicon ssicon-ok""></span>
                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);
            // Set lot number exists only during vending and when lotNumberCell is not marked
            // unused. It is disabled if selectedLocation is serialized, lacks lot tracking, or a
            // cancel or confirm is running. For example, a serialized location that does track
            // lots still leaves the button disabled.
            WriteLiteral(@"
                </button>

                <button class=""btn btn-default btn-touch btn-info""
                        ng-if=""!$ctrl.lotNumberCell.unused && $ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""$ctrl.selectedLocation.isSerialized || !$ctrl.selectedLocation.hasLotNumbersTracking || $ctrl.isCancellingManipulation || $ctrl.isConfirmingManipulation""
                        type=""button""
                        ng-click=""$ctrl.onSetLotNumber($ctrl.selectedLocation)"">
                    <span class=""fa-solid fa-tags ssicon ssicon-lotnumber""></span>
                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.SetLotNumber);
            // The prompt container appears exactly when Confirm is absent, because both test
            // isConfirmVisible with opposite sense.
            WriteLiteral(@"
                </button>                 

                <div class=""flex-item fill""></div>                

                <div class=""primary-icon-container""
                     ng-if=""!$ctrl.isConfirmVisible"">
                    <span class=""fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened""></span>
                    <div ng-if=""$ctrl.isDoorDevice"">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDoorToContinue);
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && $ctrl.isControlledStorageModule\">");
            // The three prompts are mutually exclusive. isDoorDevice selects the door text;
            // otherwise isControlledStorageModule chooses between the drawer and location texts.
            // For example, a non-door controlled module shows only the drawer prompt.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseDrawerToContinue);
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && !$ctrl.isControlledStorageModule\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.CloseLocationToContinue);
            WriteLiteral(@"</div>                    
                </button>
            </div>
        </div>
    </div>
</section>");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Assigned by the page activator before rendering, as are the remaining RazorInject
        /// properties.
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
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
